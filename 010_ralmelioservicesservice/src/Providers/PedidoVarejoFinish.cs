/*
 * Configures a PedidoVarejo provider on the source base and TokenSource, aimed at
 * PedidoVarejo/SaveStatusAsync with POST. It carries the configured origin, type and batch-size
 * parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class PedidoVarejoFinish : ApiSyncProvider<PedidoVarejo>
    {
        public PedidoVarejoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" yields "X/PedidoVarejo/SaveStatusAsync". A null base leaves only
            // the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/PedidoVarejo/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
