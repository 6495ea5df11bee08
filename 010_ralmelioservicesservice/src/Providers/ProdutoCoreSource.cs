/*
 * Points an ApiSyncProvider for Produto at the source API's Produto/GetTakeAsync route, using POST
 * and TokenSource. Its sync parameter holds the configured origin code, type code and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ProdutoCoreSource : ApiSyncProvider<Produto>
    {
        public ProdutoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" gives "X/Produto/GetTakeAsync". A null base leaves only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Produto/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
