/*
 * Sets up a ClassificacaoTributariaIBSCBS provider that targets SaveStatusAsync under BaseSource
 * with POST and TokenSource. It matches the source provider except for that path.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class ClassificacaoTributariaIBSCBSFinish : ApiSyncProvider<ClassificacaoTributariaIBSCBS>
    {
        public ClassificacaoTributariaIBSCBSFinish(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Points at the same BaseSource that the GetTakeAsync provider uses, so changing that
            // one setting moves both targets together.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/ClassificacaoTributariaIBSCBS/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
