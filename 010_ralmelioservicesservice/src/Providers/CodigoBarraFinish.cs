/*
 * Configures a CodigoBarra provider that reuses the source base and TokenSource but targets
 * CodigoBarra/SaveStatusAsync with POST. It carries the same configured origin, type and
 * batch-size parameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class CodigoBarraFinish : ApiSyncProvider<CodigoBarra>
    {
        public CodigoBarraFinish(ConfigProvider configprovider)
        {
            GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };


            // A BaseSource of "X" yields "X/CodigoBarra/SaveStatusAsync". A null base leaves only
            // the path here.
            GetChangesEndPointInfo.Url = configprovider.BaseSource + "/CodigoBarra/" + "SaveStatusAsync";
            GetChangesEndPointInfo.Method = HttpMethod.Post;
            GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }


    }
}
