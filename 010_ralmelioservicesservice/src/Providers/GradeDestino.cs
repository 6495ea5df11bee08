/*
 * Configures a Grade provider for the destination API, with saves to Grade/SaveAsync and deletions
 * to Grade/DeleteAsync. Both are under BaseDestino, sent with POST and authenticated with
 * TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class GradeDestino : ApiSyncProvider<Grade>
    {
        public GradeDestino(ConfigProvider configprovider)
        {

            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Grade/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Grade/SaveAsync";
            // Only UrlBase falls back to an empty string. Url and UrlDelete keep their paths if
            // BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
