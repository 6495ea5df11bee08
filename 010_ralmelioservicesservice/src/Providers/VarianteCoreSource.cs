/*
 * Configures a Variante sync provider to read from the source API. The constructor copies batch
 * settings from ConfigProvider, targets GetTakeAsync under BaseSource, and uses POST with the
 * source token.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
using System;

namespace ralmelio.services.service.Providers
{
    public class VarianteCoreSource : ApiSyncProvider<Variante>
    {
        public VarianteCoreSource(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // With a null BaseSource, UrlBase becomes "" and Url the relative
            // "/Variante/GetTakeAsync", since C# concatenation treats null as empty.
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Variante/GetTakeAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
