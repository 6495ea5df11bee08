/*
 * Configures a PedidoVarejo provider for the destination API. Saves go to PedidoVarejo/SaveAsync
 * and deletions to PedidoVarejo/DeleteAsync, both under BaseDestino, with POST and TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class PedidoVarejoDestino : ApiSyncProvider<PedidoVarejo>
    {
        public PedidoVarejoDestino(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/PedidoVarejo/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/PedidoVarejo/SaveAsync";
            // Only this property gets the empty-string fallback. Url and UrlDelete keep their
            // paths when BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
