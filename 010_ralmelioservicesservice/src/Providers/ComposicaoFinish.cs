/*
 * Configures a Composicao provider on the source base and TokenSource, targeting
 * Composicao/SaveStatusAsync with POST. It carries the configured origin, type and batch-size
 * parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class ComposicaoFinish : ApiSyncProvider<Composicao>
    {
        public ComposicaoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };


            // A BaseSource of "X" yields "X/Composicao/SaveStatusAsync". A null base leaves only
            // the path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Composicao/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;

        }
    }
}
