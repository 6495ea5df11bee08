/*
 * Sets up an IBPT source provider that targets BaseSource plus "/IBPT/GetTakeAsync" with POST and
 * TokenSource, carrying OrigemCode, TypeCode and RegisterNumber in its sync parameter.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class IBPTCoreSource : ApiSyncProvider<IBPT>
    {
        public IBPTCoreSource(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            // A new parameter object is built for each instance, so two providers never hold the
            // same SyncParameter object.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/IBPT/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
