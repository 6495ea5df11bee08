/*
 * Points an ApiSyncProvider for BandeiraCartao at the source API's BandeiraCartao/GetTakeAsync
 * route. The call uses POST and TokenSource. Its sync parameter carries the configured origin
 * code, type code and RegisterNumber as RegistrosPacote.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class BandeiraCartaoCoreSource : ApiSyncProvider<BandeiraCartao>
    {
        public BandeiraCartaoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };

            // Plain concatenation, so a BaseSource of "X" gives "X/BandeiraCartao/GetTakeAsync",
            // and a null base leaves only the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/BandeiraCartao/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
