using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// NotaFiscal records (invoices) pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class NotaFiscalOrchestrator : SyncOrchestrator<NotaFiscal, NotaFiscal>
    {
        /// <summary>
        /// Both type arguments are NotaFiscal, so no conversion between types is involved.
        /// </summary>
        public NotaFiscalOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Fetches the next batch of pending NotaFiscal records (invoices) from the source.
    /// </summary>
    public class NotaFiscalCoreSource : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalCoreSource(ConfigProvider configprovider) :
            base()
        {
            // Built the same way in all three NotaFiscal providers, so fetch, save and finish
            // share Codigo, Tipo and package size.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource gives UrlBase an empty string. The interpolated Url below then
            // reads "/NotaFiscal/GetTakeAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NotaFiscal/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // The source token matches the source base URL used for fetching.
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Applies NotaFiscal records (invoices) saves and deletes at the destination.
    /// </summary>
    public class NotaFiscalDestino : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // UrlDelete is set only on the destination provider, where deletes are applied.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/NotaFiscal/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/NotaFiscal/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Uses the destination token; the fetch and finish providers carry the source token.
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    /// <summary>
    /// Marks the NotaFiscal records (invoices) done at the source, using source credentials.
    /// </summary>
    public class NotaFiscalFinish : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Writes status back to the source, so this provider pairs BaseSource with TokenSource
            // rather than with the destination values.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NotaFiscal/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
