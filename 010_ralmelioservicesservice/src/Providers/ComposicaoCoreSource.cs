/*
 * Points an ApiSyncProvider for Composicao at the source API's Composicao/GetTakeAsync route with
 * POST and TokenSource. It carries the configured origin code, type code and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ComposicaoCoreSource : ApiSyncProvider<Composicao>
    {
        public ComposicaoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };
            // A BaseSource of "X" gives "X/Composicao/GetTakeAsync". A null base leaves only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Composicao/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
