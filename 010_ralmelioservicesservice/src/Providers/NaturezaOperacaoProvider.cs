/*
 * Registers NaturezaOperacao with the sync framework, keeping the same entity type on both sides
 * of the orchestrator and the data converter. Three ApiSyncProvider subclasses preset their
 * endpoints from a ConfigProvider. NaturezaOperacaoCoreSource reads through GetTakeAsync on the
 * source, NaturezaOperacaoDestino writes through SaveAsync and DeleteAsync on the destination, and
 * NaturezaOperacaoFinish posts SaveStatusAsync back to the source. Every endpoint is a POST with
 * the same SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class NaturezaOperacaoOrchestrator : SyncOrchestrator<NaturezaOperacao, NaturezaOperacao>
    {
        public NaturezaOperacaoOrchestrator() : base()
        { }
    }

    public class NaturezaOperacaoDataConverte : SyncDataConverter<NaturezaOperacao, NaturezaOperacao>
    {
        public NaturezaOperacaoDataConverte() : base()
        {
        }
    }

    public class NaturezaOperacaoDestino : ApiSyncProvider<NaturezaOperacao>
    {
        public NaturezaOperacaoDestino(ConfigProvider configprovider) :
            base()
        {
            // The origin code, type code and register number go into every provider unchanged, so
            // editing this block means editing the other two the same way.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Both destination URLs hang off BaseDestino; with a base of "B" the save target is
            // "B/NaturezaOperacao/SaveAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/NaturezaOperacao/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/NaturezaOperacao/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class NaturezaOperacaoFinish : ApiSyncProvider<NaturezaOperacao>
    {
        public NaturezaOperacaoFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // UrlBase is set last in this constructor; each assignment stands alone, so the order
            // does not matter.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NaturezaOperacao/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
            // On a null BaseSource, UrlBase becomes empty and the Url above is the relative
            // "/NaturezaOperacao/SaveStatusAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
        }
    }

    public class NaturezaOperacaoCoreSource : ApiSyncProvider<NaturezaOperacao>
    {
        public NaturezaOperacaoCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Reads use the source host and source token, the same pair Finish uses.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NaturezaOperacao/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
