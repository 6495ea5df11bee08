/*
 * Configures a Grade provider on the source base and TokenSource, targeting Grade/SaveStatusAsync
 * with POST. It carries the configured origin, type and batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class GradeFinish : ApiSyncProvider<Grade>
    {
        public GradeFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,

                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" yields "X/Grade/SaveStatusAsync". A null base leaves only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Grade/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
