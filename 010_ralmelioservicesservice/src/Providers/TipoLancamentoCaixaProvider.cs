/*
 * Hooks TipoLancamentoCaixa into the generic sync flow: the orchestrator and converter use
 * TipoLancamentoCaixa on both sides, so no mapping to another type happens. Three ApiSyncProvider
 * subclasses each fix one endpoint from a ConfigProvider. The CoreSource type reads from the
 * source through GetTakeAsync, the Destino type saves and deletes on the destination, and the
 * Finish type posts status to the source. All of them use POST and an identical SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class TipoLancamentoCaixaOrchestrator : SyncOrchestrator<TipoLancamentoCaixa, TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixaOrchestrator() : base()
        { }
    }

    public class TipoLancamentoCaixaDataConverte : SyncDataConverter<TipoLancamentoCaixa, TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixaDataConverte() : base()
        {
        }
    }

    public class TipoLancamentoCaixaDestino : ApiSyncProvider<TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixaDestino(ConfigProvider configprovider) :
            base()
        {
            // Config values are passed on as they are; this constructor does not check them for
            // null.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Destination routes use BaseDestino; with a base of "B" this is
            // "B/TipoLancamentoCaixa/DeleteAsync" and the save route is
            // "B/TipoLancamentoCaixa/SaveAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/TipoLancamentoCaixa/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/TipoLancamentoCaixa/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            // The destination token is used here, while Finish and CoreSource send TokenSource.
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class TipoLancamentoCaixaFinish : ApiSyncProvider<TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixaFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource yields an empty UrlBase, and the interpolated Url below is then
            // "/TipoLancamentoCaixa/SaveStatusAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoLancamentoCaixa/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class TipoLancamentoCaixaCoreSource : ApiSyncProvider<TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixaCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Url is assigned before UrlBase; they are independent assignments, so swapping them
            // changes nothing.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/TipoLancamentoCaixa/GetTakeAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
