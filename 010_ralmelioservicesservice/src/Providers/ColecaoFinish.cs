/*
 * Configures a Colecao provider on the source base and TokenSource, aimed at
 * Colecao/SaveStatusAsync with POST. It carries the same origin, type and batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ColecaoFinish : ApiSyncProvider<Colecao>
    {
        public ColecaoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A BaseSource of "X" yields "X/Colecao/SaveStatusAsync". A null base gives only the
            // path.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Colecao/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
        }
    }
}
