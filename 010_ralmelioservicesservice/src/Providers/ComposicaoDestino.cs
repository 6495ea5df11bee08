/*
 * Configures a Composicao provider for the destination API, with saves to Composicao/SaveAsync and
 * deletions to Composicao/DeleteAsync. Both are under BaseDestino, sent with POST and
 * authenticated with TokenDestino.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ComposicaoDestino : ApiSyncProvider<Composicao>
    {
        public ComposicaoDestino(ConfigProvider configprovider)
        {

            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };


            GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Composicao/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Composicao/SaveAsync";
            // Only this property falls back to an empty string. The concatenated Url and UrlDelete
            // keep their paths when BaseDestino is null.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
