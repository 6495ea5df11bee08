/*
 * Sets up an NCM provider that targets SaveStatusAsync under BaseSource with POST and TokenSource.
 * It differs from NCMCoreSource only in that path.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;
namespace ralmelio.services.service.Providers
{
    public class NCMFinish : ApiSyncProvider<NCM>
    {
        public NCMFinish(ConfigProvider configprovider) => init(configprovider);

        private void init(ConfigProvider configprovider)
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
            { Codigo = configprovider.OrigemCode, Tipo = configprovider.TypeCode, RegistrosPacote = configprovider.RegisterNumber };
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // A null BaseSource leaves Url as the bare path "/NCM/SaveStatusAsync", since C#
            // string concatenation treats null as empty.
            this.GetChangesEndPointInfo.Url = configprovider.BaseSource + "/NCM/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
