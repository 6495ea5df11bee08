/*
 * Defines two endpoint presets for SerieNF, both aimed at the source API and both using POST.
 * SerieNFCoreSource targets GetTakeAsync and SerieNFFinish targets SaveStatusAsync; each builds
 * the same SyncParameter from the ConfigProvider.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
    public class SerieNFFinish : ApiSyncProvider<SerieNF>
    {
        public SerieNFFinish(ConfigProvider configprovider) : base()
        {
            // The origin code, type code and register number are copied unchanged.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // A null BaseSource gives an empty UrlBase, and the Url below becomes
            // "/SerieNF/SaveStatusAsync".
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/SerieNF/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class SerieNFCoreSource : ApiSyncProvider<SerieNF>
    {
        public SerieNFCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // With BaseSource "B" the read target is "B/SerieNF/GetTakeAsync", sent with
            // TokenSource.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/SerieNF/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
