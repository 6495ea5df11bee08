using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// TipoEntradaSaida records (movement types) pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class TipoEntradaSaidaOrchestrator : SyncOrchestrator<TipoEntradaSaida, TipoEntradaSaida>
    {
        /// <summary>
        /// Both type arguments are TipoEntradaSaida, so no conversion between types is involved.
        /// </summary>
        public TipoEntradaSaidaOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Fetches the next batch of pending TipoEntradaSaida records (movement types) from the source.
    /// </summary>
    public class TipoEntradaSaidaCoreSource : ApiSyncProvider<TipoEntradaSaida>
    {
        public TipoEntradaSaidaCoreSource(ConfigProvider configprovider) :
            base()
        {
            // The same parameter is built in all three TipoEntradaSaida providers, keeping Codigo,
            // Tipo and RegistrosPacote aligned between the fetch, save and finish calls.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource gives UrlBase an empty string. The interpolated Url below then
            // reads "/TipoEntradaSaida/GetTakeAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoEntradaSaida/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // The source token goes with the source base URL, since this provider reads pending
            // records.
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Applies TipoEntradaSaida records (movement types) saves and deletes at the destination.
    /// </summary>
    public class TipoEntradaSaidaDestino : ApiSyncProvider<TipoEntradaSaida>
    {
        public TipoEntradaSaidaDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // UrlDelete appears only on the destination provider, since deletes are applied at the
            // destination.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/TipoEntradaSaida/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/TipoEntradaSaida/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Uses the destination token. Swapping it with TokenSource would send destination
            // calls with source credentials.
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    /// <summary>
    /// Marks the TipoEntradaSaida records (movement types) done at the source, using source credentials.
    /// </summary>
    public class TipoEntradaSaidaFinish : ApiSyncProvider<TipoEntradaSaida>
    {
        public TipoEntradaSaidaFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Finish calls the source again, so it takes BaseSource and TokenSource; using the
            // destination values would mark records at the wrong end.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoEntradaSaida/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
