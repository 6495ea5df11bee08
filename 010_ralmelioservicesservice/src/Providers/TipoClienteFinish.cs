/*
 * Sets up a TipoCliente provider that targets SaveStatusAsync under BaseSource with POST and
 * TokenSource. Only that path sets it apart from TipoClienteCoreSource.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class TipoClienteFinish : ApiSyncProvider<TipoCliente>
    {
        public TipoClienteFinish(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // With BaseSource "S", Url becomes "S/TipoCliente/SaveStatusAsync", sharing its base
            // address with the GetTakeAsync provider.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/TipoCliente/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
