/*
 * Wires Unidade into the sync framework, with the orchestrator and converter using Unidade on both
 * sides. Three providers copy endpoint settings out of a ConfigProvider. UnidadeCoreSource pulls
 * records from the source's GetTakeAsync, UnidadeDestino pushes them to the destination's
 * SaveAsync or DeleteAsync, and UnidadeFinish reports status to the source's SaveStatusAsync. All
 * of these use POST with the same SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
     public class UnidadeOrchestrator : SyncOrchestrator<Unidade, Unidade>
    {
        public UnidadeOrchestrator() : base()
        { }
    }

    public class UnidadeDataConverte : SyncDataConverter<Unidade, Unidade>
    {
        public UnidadeDataConverte() : base()
        {
        }
    }

   public class UnidadeDestino : ApiSyncProvider<Unidade>
    {
        public UnidadeDestino(ConfigProvider configprovider) :
            base()
        {
            // Origin code, type code and register number are copied without checks, identically in
            // each provider.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // With a BaseDestino of "B" this yields "B/Unidade/DeleteAsync", and the line below
            // yields "B/Unidade/SaveAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/Unidade/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/Unidade/SaveAsync";
            // A null BaseDestino makes UrlBase empty, while the interpolated URLs above become
            // "/Unidade/DeleteAsync" and "/Unidade/SaveAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class UnidadeFinish : ApiSyncProvider<Unidade>
    {
        public UnidadeFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Finish targets the source host and token, the same pair as UnidadeCoreSource.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Unidade/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class UnidadeCoreSource : ApiSyncProvider<Unidade>
    {
        public UnidadeCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Unidade/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
