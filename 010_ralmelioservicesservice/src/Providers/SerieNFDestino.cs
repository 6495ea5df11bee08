using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// SerieNF records (invoice series) pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class SerieNFOrchestrator : SyncOrchestrator<SerieNF, SerieNF>
    {
        public SerieNFOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Applies SerieNF records (invoice series) saves and deletes at the destination.
    /// </summary>
    public class SerieNFDestino : ApiSyncProvider<SerieNF>
    {
        public SerieNFDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/SerieNF/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/SerieNF/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }
}
