/*
 * Configures a Contato provider against the destination API, with saves to Contato/SaveAsync and
 * deletions to Contato/DeleteAsync. Both are under BaseDestino, use POST and authenticate with
 * TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ContatoDestino : ApiSyncProvider<Contato>
    {
        public ContatoDestino(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Contato/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Contato/SaveAsync";
            // The empty-string fallback applies only here. Url and UrlDelete keep their paths when
            // BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
