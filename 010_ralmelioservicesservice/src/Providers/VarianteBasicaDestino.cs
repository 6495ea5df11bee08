/*
 * Configures a VarianteBasica sync provider to write to the destination API. The constructor
 * copies batch settings from ConfigProvider, builds the SaveAsync and DeleteAsync URLs from
 * BaseDestino, and uses POST with the destination token.
 */
using System.Net.Http;
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class VarianteBasicaDestino : ApiSyncProvider<VarianteBasica>
    {
        public VarianteBasicaDestino(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete =  configprovider.BaseDestino + "/VarianteBasica/DeleteAsync";
            // The ?? guard covers only UrlBase. A null BaseDestino still gives Url
            // "/VarianteBasica/SaveAsync" and UrlDelete "/VarianteBasica/DeleteAsync".
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/VarianteBasica/SaveAsync";            
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
