/*
 * Points an ApiSyncProvider for Colecao at the source API's Colecao/GetTakeAsync route, using POST
 * and TokenSource. Its sync parameter holds the configured origin code, type code and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ColecaoCoreSource : ApiSyncProvider<Colecao>
    {
        public ColecaoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };

            // A BaseSource of "X" gives "X/Colecao/GetTakeAsync". A null base leaves only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Colecao/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
