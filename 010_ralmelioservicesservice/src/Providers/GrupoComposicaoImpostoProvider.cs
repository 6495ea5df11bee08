/*
 * Syncs GrupoComposicaoImposto records between two APIs through three providers plus an
 * orchestrator. The orchestrator uses the same type on both sides. The source provider posts to
 * GetTakeAsync at BaseSource for the next batch. The destination provider posts saves to SaveAsync
 * and deletes to DeleteAsync at BaseDestino. The finish provider posts to SaveStatusAsync back at
 * BaseSource. Every provider builds the same sync parameter from ConfigProvider, so all three
 * refer to the same origin, type and batch size.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// GrupoComposicaoImposto records (tax composition groups) pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class GrupoComposicaoImpostoOrchestrator : SyncOrchestrator<GrupoComposicaoImposto, GrupoComposicaoImposto>
    {
        /// <summary>
        /// Source and destination share one type, so records pass through with no mapping step.
        /// </summary>
        public GrupoComposicaoImpostoOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Fetches the next batch of pending GrupoComposicaoImposto records (tax composition groups) from the source.
    /// </summary>
    public class GrupoComposicaoImpostoCoreSource : ApiSyncProvider<GrupoComposicaoImposto>
    {
        public GrupoComposicaoImpostoCoreSource(ConfigProvider configprovider) :
            base()
        {
            // RegistrosPacote takes RegisterNumber, the batch size sent with each request.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource leaves UrlBase empty, and the interpolated Url becomes the
            // relative "/GrupoComposicaoImposto/GetTakeAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/GrupoComposicaoImposto/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Reading uses the source token; the destination provider uses TokenDestino instead.
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Applies GrupoComposicaoImposto records (tax composition groups) saves and deletes at the destination.
    /// </summary>
    public class GrupoComposicaoImpostoDestino : ApiSyncProvider<GrupoComposicaoImposto>
    {
        public GrupoComposicaoImpostoDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Only the destination provider sets a delete address, separate from the save address
            // in Url.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/GrupoComposicaoImposto/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/GrupoComposicaoImposto/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // Saves and deletes are sent with the destination's token.
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    /// <summary>
    /// Marks the GrupoComposicaoImposto records (tax composition groups) done at the source, using source credentials.
    /// </summary>
    public class GrupoComposicaoImpostoFinish : ApiSyncProvider<GrupoComposicaoImposto>
    {
        public GrupoComposicaoImpostoFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // The finish step goes back to the source with the source token, so status is reported
            // where the batch came from.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/GrupoComposicaoImposto/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
