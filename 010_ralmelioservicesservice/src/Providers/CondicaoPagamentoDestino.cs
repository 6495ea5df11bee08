/*
 * Configures a CondicaoPagamento provider for the destination API. Saves go to
 * CondicaoPagamento/SaveAsync and deletions to CondicaoPagamento/DeleteAsync, both under
 * BaseDestino, sent with POST and authenticated with TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CondicaoPagamentoDestino : ApiSyncProvider<CondicaoPagamento>
    {
        public CondicaoPagamentoDestino(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/CondicaoPagamento/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/CondicaoPagamento/SaveAsync";
            // Only UrlBase gets the empty-string fallback. Url and UrlDelete keep their paths if
            // BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
