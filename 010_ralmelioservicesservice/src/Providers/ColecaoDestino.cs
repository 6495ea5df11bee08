/*
 * Configures a Colecao provider against the destination API, with saves to Colecao/SaveAsync and
 * deletions to Colecao/DeleteAsync. Both are under BaseDestino, use POST and authenticate with
 * TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ColecaoDestino : ApiSyncProvider<Colecao>
    {
        public ColecaoDestino(ConfigProvider configprovider)
        {

            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };


            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Colecao/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Colecao/SaveAsync";
            // The empty-string fallback applies only to UrlBase. Url and UrlDelete above keep
            // their paths if BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
