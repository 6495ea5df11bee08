/*
 * Sets up an Inventario source provider that targets GetTakeAsync under BaseSource with POST and
 * TokenSource. Its sync parameter takes its values from the config's OrigemCode, TypeCode and
 * RegisterNumber.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class InventarioCoreSource : ApiSyncProvider<Inventario>
    {
        public InventarioCoreSource(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            // These assignments are independent of each other, so setting Url before UrlBase here
            // gives the same result as the reverse order used in other providers.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Inventario/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;

        }
    }
}
