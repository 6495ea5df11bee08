/*
 * Configures a Contato provider on the source base and TokenSource, aimed at
 * Contato/SaveStatusAsync with POST. It carries the same origin, type and batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ContatoFinish : ApiSyncProvider<Contato>
    {
        public ContatoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" yields "X/Contato/SaveStatusAsync". A null base gives only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Contato/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
