/*
 * Configures a CodigoBarra provider against the destination API: saves go to CodigoBarra/SaveAsync
 * and deletions to CodigoBarra/DeleteAsync. Both sit under BaseDestino, are sent with POST and
 * authenticate with TokenDestino rather than the source token.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CodigoBarraDestino : ApiSyncProvider<CodigoBarra>
    {
        public CodigoBarraDestino(ConfigProvider configprovider)
        {
            // The origin code, type code and batch size are used here too, as on the source-side
            // providers.
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Criação dos parametros para envio dos registros de deletado
            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/CodigoBarra/" + "DeleteAsync";

            // Criação dos parametros para salvar ou atualizar os registros
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/CodigoBarra/" + "SaveAsync";
            // Only UrlBase gets the empty-string fallback. Url and UrlDelete keep their paths when
            // BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
