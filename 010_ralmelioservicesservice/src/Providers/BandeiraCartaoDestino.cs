/*
 * Configures a BandeiraCartao sync provider to write to the destination API. The constructor
 * copies batch settings from ConfigProvider, sets the save and delete URLs under BaseDestino, and
 * selects POST and the destination token.
 */
using System.Net.Http;
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class BandeiraCartaoDestino : ApiSyncProvider<BandeiraCartao>
    {
        public BandeiraCartaoDestino(ConfigProvider configprovider)
        {
            // The origin code, type code and records-per-batch value come from configuration, so
            // every provider built from one ConfigProvider shares them.
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlDelete =  configprovider.BaseDestino + "/BandeiraCartao/DeleteAsync";
            GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/BandeiraCartao/SaveAsync";   
            // Only UrlBase falls back to "". A null BaseDestino still turns Url into the bare path
            // "/BandeiraCartao/SaveAsync", because C# concatenation treats null as empty.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";           
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
