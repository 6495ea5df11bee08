using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Estoque records (stock) pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class EstoqueOrchestrator : SyncOrchestrator<Estoque, Estoque>
    {
        /// <summary>
        /// Both type arguments are Estoque, so no conversion between types is involved.
        /// </summary>
        public EstoqueOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Fetches the next batch of pending Estoque records (stock) from the source.
    /// </summary>
    public class EstoqueCoreSource : ApiSyncProvider<Estoque>
    {
        public EstoqueCoreSource(ConfigProvider configprovider) :
            base()
        {
            // All three Estoque providers build the same parameter from config, so Codigo, Tipo
            // and RegistrosPacote agree across fetch, save and finish.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource gives UrlBase an empty string. The interpolated Url below then
            // reads "/Estoque/GetTakeAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Estoque/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Uses the source token, because this provider reads from the source API.
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Applies Estoque records (stock) saves and deletes at the destination.
    /// </summary>
    public class EstoqueDestino : ApiSyncProvider<Estoque>
    {
        public EstoqueDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Only the destination provider sets UrlDelete, since deletes are applied there.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/Estoque/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/Estoque/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Uses the destination token, unlike the CoreSource and Finish providers.
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    /// <summary>
    /// Marks the Estoque records (stock) done at the source, using source credentials.
    /// </summary>
    public class EstoqueFinish : ApiSyncProvider<Estoque>
    {
        public EstoqueFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // The status update goes back to the source, so BaseSource and TokenSource are used
            // here, not the destination settings.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Estoque/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
