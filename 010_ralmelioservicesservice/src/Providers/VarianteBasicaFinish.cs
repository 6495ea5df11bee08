/*
 * Configures a VarianteBasica provider that posts to SaveStatusAsync on the source API rather than
 * the destination. It uses BaseSource and TokenSource with the same configured batch parameters as
 * the other providers.
 */
using System.Net.Http;
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class VarianteBasicaFinish : ApiSyncProvider<VarianteBasica>
    {
        public VarianteBasicaFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource leaves UrlBase empty and Url as "/VarianteBasica/SaveStatusAsync".
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/VarianteBasica/SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
