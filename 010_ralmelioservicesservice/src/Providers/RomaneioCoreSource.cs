/*
 * Sets up a Romaneio source provider that targets "/Romaneio/GetTakeAsync" under BaseSource with
 * POST and TokenSource. Its sync parameter comes from OrigemCode, TypeCode and RegisterNumber.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class RomaneioCoreSource : ApiSyncProvider<Romaneio>
    {
        public RomaneioCoreSource(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            // With BaseSource "S", Url becomes "S/Romaneio/GetTakeAsync". A null BaseSource leaves
            // the bare path, while UrlBase below falls back to an empty string.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/Romaneio/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
