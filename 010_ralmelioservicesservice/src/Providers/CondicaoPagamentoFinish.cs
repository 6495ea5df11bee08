/*
 * Configures a CondicaoPagamento provider on the source base and TokenSource, aimed at
 * CondicaoPagamento/SaveStatusAsync with POST. It carries the configured origin, type and
 * batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CondicaoPagamentoFinish : ApiSyncProvider<CondicaoPagamento>
    {
        public CondicaoPagamentoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A BaseSource of "X" yields "X/CondicaoPagamento/SaveStatusAsync". A null base leaves
            // only the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/CondicaoPagamento/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
        }
    }
}
