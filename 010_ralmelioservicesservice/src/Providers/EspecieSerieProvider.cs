/*
 * Binds EspecieSerie to the sync framework: EspecieSerieOrchestrator and EspecieSerieDataConverte
 * keep EspecieSerie as both input and output type, and three ApiSyncProvider subclasses each
 * preset one endpoint from a ConfigProvider. CoreSource targets GetTakeAsync on the source,
 * Destino targets SaveAsync and DeleteAsync on the destination, and Finish targets SaveStatusAsync
 * on the source. All three use POST and build an identical SyncParameter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System;

namespace ralmelio.services.service.Providers
{
     public class EspecieSerieOrchestrator : SyncOrchestrator<EspecieSerie, EspecieSerie>
    {
        public EspecieSerieOrchestrator() : base()
        { }
    }

    public class EspecieSerieDataConverte : SyncDataConverter<EspecieSerie, EspecieSerie>
    {
        public EspecieSerieDataConverte() : base()
        {
        }
    }

    public class EspecieSerieDestino : ApiSyncProvider<EspecieSerie>
    {
        public EspecieSerieDestino(ConfigProvider configprovider) :
            base()
        {
            // OrigemCode, TypeCode and RegisterNumber are copied as they are, with no null or
            // range check in this constructor.
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // With a BaseDestino of "B" these give "B/EspecieSerie/DeleteAsync" and
            // "B/EspecieSerie/SaveAsync", both sent with TokenDestino.
            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/EspecieSerie/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/EspecieSerie/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    public class EspecieSerieFinish : ApiSyncProvider<EspecieSerie>
    {
        public EspecieSerieFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            // UrlBase falls back to empty text on a null BaseSource, and the Url below then reads
            // "/EspecieSerie/SaveStatusAsync", because interpolation prints null as nothing.
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/EspecieSerie/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    public class EspecieSerieCoreSource : ApiSyncProvider<EspecieSerie>
    {
        public EspecieSerieCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            // Reads come from the same source host and token that EspecieSerieFinish reports
            // status to.
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/EspecieSerie/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
