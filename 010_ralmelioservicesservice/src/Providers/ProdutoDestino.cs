/*
 * Configures a Produto provider against the destination API, with saves to Produto/SaveAsync and
 * deletions to Produto/DeleteAsync. Both are under BaseDestino, use POST and authenticate with
 * TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ProdutoDestino : ApiSyncProvider<Produto>
    {
        public ProdutoDestino(ConfigProvider configprovider)
        {

            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Produto/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Produto/SaveAsync";
            // The empty-string fallback applies only here. Url and UrlDelete keep their paths if
            // BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
