/*
 * Points an ApiSyncProvider for CodigoBarra at the source API's CodigoBarra/GetTakeAsync route,
 * using POST and TokenSource. It carries a sync parameter built from the configured origin code,
 * type code and RegisterNumber.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CodigoBarraCoreSource : ApiSyncProvider<CodigoBarra>
    {
        public CodigoBarraCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };

            // With a BaseSource of "X" this yields "X/CodigoBarra/GetTakeAsync". A null base still
            // leaves the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/CodigoBarra/GetTakeAsync";
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
