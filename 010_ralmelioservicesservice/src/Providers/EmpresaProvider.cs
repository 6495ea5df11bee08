/*
 * Connects the Empresa entity to the generic sync pipeline with no type change, since the
 * orchestrator and converter use Empresa on both sides. Three ApiSyncProvider subclasses each
 * preset one POST endpoint from a shared ConfigProvider. EmpresaCoreSource reads from the source
 * API, EmpresaDestino saves or deletes at the destination, and EmpresaFinish posts status back to
 * the source.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class EmpresaOrchestrator : SyncOrchestrator<Empresa, Empresa>
    {
        public EmpresaOrchestrator() : base()
        { }
    }

    public class EmpresaDataConverte : SyncDataConverter<Empresa, Empresa>
    {
        public EmpresaDataConverte() : base()
        {
        }
    }

    public class EmpresaDestino : ApiSyncProvider<Empresa>
    {
        public EmpresaDestino(ConfigProvider configprovider) :
            base()
        {
            // Every provider here copies the same origin code, type code and register number into
            // its SyncParameter, so the three blocks are kept alike.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Only the destination provider gets a delete URL; it and the save URL share
            // BaseDestino and are sent with TokenDestino.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/Empresa/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/Empresa/SaveAsync";
            // A null BaseDestino makes UrlBase empty, and because interpolation prints null as
            // nothing, Url then becomes the relative "/Empresa/SaveAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class EmpresaFinish : ApiSyncProvider<Empresa>
    {
        public EmpresaFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Status goes to the source host with the source token, unlike the saves and deletes,
            // which go to the destination.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Empresa/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class EmpresaCoreSource : ApiSyncProvider<Empresa>
    {
        public EmpresaCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Empresa/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
