/*
 * Plugs LancamentoCaixa into the sync pipeline: the orchestrator and converter subclasses use
 * LancamentoCaixa for both source and target, and three providers take their endpoints from one
 * ConfigProvider. Records are fetched through LancamentoCaixaCoreSource, written or removed
 * through LancamentoCaixaDestino, and their status is posted back through LancamentoCaixaFinish.
 * Each of these is a POST carrying the same SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class LancamentoCaixaOrchestrator : SyncOrchestrator<LancamentoCaixa, LancamentoCaixa>
    {
        public LancamentoCaixaOrchestrator() : base()
        { }
    }

    public class LancamentoCaixaDataConverte : SyncDataConverter<LancamentoCaixa, LancamentoCaixa>
    {
        public LancamentoCaixaDataConverte() : base()
        {
        }
    }

    public class LancamentoCaixaDestino : ApiSyncProvider<LancamentoCaixa>
    {
        public LancamentoCaixaDestino(ConfigProvider configprovider) :
            base()
        {
            // RegistrosPacote takes RegisterNumber unchanged, exactly as in the other two
            // providers of this file.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Destination calls use BaseDestino and TokenDestino; with a base of "B" the delete
            // target is "B/LancamentoCaixa/DeleteAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/LancamentoCaixa/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/LancamentoCaixa/SaveAsync";
            // A null BaseDestino yields an empty UrlBase, while Url and UrlDelete, built by
            // interpolation, start with "/LancamentoCaixa".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class LancamentoCaixaFinish : ApiSyncProvider<LancamentoCaixa>
    {
        public LancamentoCaixaFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Status updates return to the source API, so this provider uses BaseSource and
            // TokenSource rather than the destination values.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/LancamentoCaixa/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class LancamentoCaixaCoreSource : ApiSyncProvider<LancamentoCaixa>
    {
        public LancamentoCaixaCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Url is assigned before UrlBase here; the two come from separate expressions, so this
            // order has no effect.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/LancamentoCaixa/GetTakeAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
