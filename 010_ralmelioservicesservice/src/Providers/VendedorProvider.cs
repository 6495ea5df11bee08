/*
 * Syncs Contato records under the Vendedor routes: the orchestrator and converter use Contato on
 * both sides, and the three providers build URLs with "Vendedor" while their type argument stays
 * Contato. VendedorCoreSource reads from the source, VendedorDestino writes to the destination,
 * and VendedorFinish posts status back to the source. All of them are POST endpoints configured
 * from one ConfigProvider with the same SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class VendedorOrchestrator : SyncOrchestrator<Contato, Contato>
    {
        public VendedorOrchestrator() : base()
        { }
    }

    public class VendedorDataConverte : SyncDataConverter<Contato, Contato>
    {
        public VendedorDataConverte() : base()
        {
        }
    }

    /// <summary>
    /// Saves and deletes sellers at the destination under the Vendedor route.
    /// </summary>
    public class VendedorDestino : ApiSyncProvider<Contato>
    {
        public VendedorDestino(ConfigProvider configprovider) :
            base()
        {
            // The parameter values are copied unchanged and match those in the Finish and
            // CoreSource constructors.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // With a BaseDestino of "B" the delete target is "B/Vendedor/DeleteAsync" and the save
            // target is "B/Vendedor/SaveAsync".
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/Vendedor/DeleteAsync";
            // A null BaseDestino leaves UrlBase empty, and the interpolated URLs then start with
            // "/Vendedor".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/Vendedor/SaveAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class VendedorFinish : ApiSyncProvider<Contato>
    {
        public VendedorFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // Status goes to the source host with TokenSource, not to the destination.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Vendedor/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class VendedorCoreSource : ApiSyncProvider<Contato>
    {
        public VendedorCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // With BaseSource "B" the read target is "B/Vendedor/GetTakeAsync".
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/Vendedor/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
