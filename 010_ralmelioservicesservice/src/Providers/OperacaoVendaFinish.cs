/*
 * Configures an OperacaoVenda provider that posts to SaveStatusAsync on the source API rather than
 * the destination. It uses BaseSource and TokenSource with the same configured batch parameters as
 * the other providers.
 */
using System.Net.Http;
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class OperacaoVendaFinish : ApiSyncProvider<OperacaoVenda>
    {
        public OperacaoVendaFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource leaves UrlBase empty and Url as "/OperacaoVenda/SaveStatusAsync".
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/OperacaoVenda/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
