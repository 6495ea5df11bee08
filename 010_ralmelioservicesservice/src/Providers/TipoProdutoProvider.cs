/*
 * Fits TipoProduto into the sync pipeline: TipoProdutoOrchestrator and TipoProdutoDataConverte use
 * TipoProduto as both source and target type. The three ApiSyncProvider subclasses are configured
 * from one ConfigProvider. Reads and status reports go to the source with TokenSource, while saves
 * and deletes go to the destination with TokenDestino. Every endpoint is set to POST and carries
 * the same SyncParameter built from origin code, type code and register number.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
     public class TipoProdutoOrchestrator : SyncOrchestrator<TipoProduto, TipoProduto>
    {
        public TipoProdutoOrchestrator() : base()
        { }
    }

    public class TipoProdutoDataConverte : SyncDataConverter<TipoProduto, TipoProduto>
    {
        public TipoProdutoDataConverte() : base()
        {
        }
    }

    /// <summary>
    /// Sends TipoProduto saves and deletes to the destination.
    /// </summary>
    public class TipoProdutoDestino : ApiSyncProvider<TipoProduto>
    {
        public TipoProdutoDestino(ConfigProvider configprovider) :
            base()
        {
            // This parameter block is the same in all three providers, so a change here is
            // repeated in Finish and CoreSource.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // With a BaseDestino of "B" the delete target is "B/TipoProduto/DeleteAsync" and the
            // save target is "B/TipoProduto/SaveAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/TipoProduto/DeleteAsync";
            // A null BaseDestino leaves UrlBase empty, and both interpolated URLs start with
            // "/TipoProduto" instead.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/TipoProduto/SaveAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

   /// <summary>
   /// Reports TipoProduto status to the source.
   /// </summary>
   public class TipoProdutoFinish : ApiSyncProvider<TipoProduto>
    {
        public TipoProdutoFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Status is posted to BaseSource rather than the destination, using the source token.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoProduto/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Fetches TipoProduto records from the source.
    /// </summary>
    public class TipoProdutoCoreSource : ApiSyncProvider<TipoProduto>
    {
        public TipoProdutoCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Reading shares the host and token with TipoProdutoFinish, so a change to BaseSource
            // or TokenSource affects both.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // With BaseSource "B" the read target is "B/TipoProduto/GetTakeAsync".
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoProduto/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
