/*
 * Configures a BandeiraCartao provider on the same source base and token as
 * BandeiraCartaoCoreSource, but aimed at the SaveStatusAsync route with POST. It sends the same
 * origin, type and batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class BandeiraCartaoFinish : ApiSyncProvider<BandeiraCartao>
    {
        public BandeiraCartaoFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };


            // If BaseSource is null, Url is only the path, while UrlBase below falls back to an
            // empty string.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/BandeiraCartao/" + "SaveStatusAsync";
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
