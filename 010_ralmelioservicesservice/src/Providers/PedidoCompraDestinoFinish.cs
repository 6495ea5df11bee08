/*
 * Sets up a PedidoCompra provider that targets SaveStatusAsync with POST. It reads BaseSource and
 * TokenSource, not the destination settings, and matches PedidoCompraCoreSource except for the
 * path.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class PedidoCompraDestinoFinish : ApiSyncProvider<PedidoCompra>
    {
        public PedidoCompraDestinoFinish(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            // With BaseSource "S", this yields "S/PedidoCompra/SaveStatusAsync". UrlBase, set
            // last, holds "S", or an empty string when BaseSource is null.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/PedidoCompra/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
        }
    }
}
