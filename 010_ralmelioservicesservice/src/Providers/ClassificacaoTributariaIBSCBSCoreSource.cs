/*
 * Sets up a ClassificacaoTributariaIBSCBS source provider that targets GetTakeAsync under
 * BaseSource with POST and TokenSource, plus a sync parameter built from OrigemCode, TypeCode and
 * RegisterNumber.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class ClassificacaoTributariaIBSCBSCoreSource : ApiSyncProvider<ClassificacaoTributariaIBSCBS>
    {
        public ClassificacaoTributariaIBSCBSCoreSource(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            // The ?? keeps UrlBase non-null, but Url below concatenates the raw value, so a null
            // BaseSource yields just "/ClassificacaoTributariaIBSCBS/GetTakeAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/ClassificacaoTributariaIBSCBS/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
