/*
 * Configures a TabelaPreco sync provider to write to the destination API. The constructor copies
 * batch settings from ConfigProvider, builds the SaveAsync and DeleteAsync URLs from BaseDestino,
 * and uses POST with the destination token.
 */
using System.Net.Http;
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class TabelaPrecoDestino : ApiSyncProvider<TabelaPreco>
    {
        public TabelaPrecoDestino(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete =  configprovider.BaseDestino + "/TabelaPreco/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/TabelaPreco/SaveAsync";  
            // The ?? guard covers only UrlBase. A null BaseDestino still gives Url
            // "/TabelaPreco/SaveAsync" and UrlDelete "/TabelaPreco/DeleteAsync".
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
