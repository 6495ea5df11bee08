/*
 * Points an ApiSyncProvider for CondicaoPagamento at the source API's
 * CondicaoPagamento/GetTakeAsync route with POST and TokenSource. Its sync parameter carries the
 * configured origin code, type code and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CondicaoPagamentoCoreSource : ApiSyncProvider<CondicaoPagamento>
    {
        public CondicaoPagamentoCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber

            };
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A BaseSource of "X" gives "X/CondicaoPagamento/GetTakeAsync". A null base leaves the
            // path, while UrlBase above becomes empty.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/CondicaoPagamento/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
