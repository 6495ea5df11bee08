/*
 * Points an ApiSyncProvider for Grade at the source API's Grade/GetTakeAsync route with POST and
 * TokenSource. It carries the configured origin code, type code and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class GradeCoreSource : ApiSyncProvider<Grade>
    {
        public GradeCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" gives "X/Grade/GetTakeAsync". A null base leaves only the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Grade/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
