/*
 * Points an ApiSyncProvider for PedidoVarejo at the source API's PedidoVarejo/GetTakeAsync route
 * with POST and TokenSource. Its sync parameter carries the configured origin code, type code and
 * batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class PedidoVarejoCoreSource : ApiSyncProvider<PedidoVarejo>
    {
        public PedidoVarejoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };
            // A BaseSource of "X" gives "X/PedidoVarejo/GetTakeAsync". A null base leaves only the
            // path, while UrlBase becomes empty.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/PedidoVarejo/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
