using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// NotaFiscal records of the SAT route pass through unchanged, since the source and destination types are the same.
    /// </summary>
    public class NotaFiscalSATOrchestrator : SyncOrchestrator<NotaFiscal, NotaFiscal>
    {
        public NotaFiscalSATOrchestrator() : base()
        { }
    }

    /// <summary>
    /// Fetches the next batch of pending NotaFiscal records of the SAT route from the source.
    /// </summary>
    public class NotaFiscalSATCoreSource : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalSATCoreSource(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NotaFiscalSat/GetTakeAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }

    /// <summary>
    /// Applies NotaFiscal records of the SAT route saves and deletes at the destination.
    /// </summary>
    public class NotaFiscalSATDestino : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalSATDestino(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlDelete = $"{configprovider.BaseDestino}/NotaFiscalSat/DeleteAsync";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseDestino}/NotaFiscalSat/SaveAsync";
            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
        }
    }

    /// <summary>
    /// Marks the NotaFiscal records of the SAT route done at the source, using source credentials.
    /// </summary>
    public class NotaFiscalSATFinish : ApiSyncProvider<NotaFiscal>
    {
        public NotaFiscalSATFinish(ConfigProvider configprovider) :
            base()
        {
            this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino
            {
                Codigo = configprovider.OrigemCode,
                Tipo = configprovider.TypeCode,
                RegistrosPacote = configprovider.RegisterNumber
            };

            this.GetChangesEndPointInfo.UrlBase = configprovider.BaseSource ?? "";
            this.GetChangesEndPointInfo.Url = $"{configprovider.BaseSource}/NotaFiscalSat/SaveStatusAsync";
            this.GetChangesEndPointInfo.Method = System.Net.Http.HttpMethod.Post;
            this.GetChangesEndPointInfo.Token = configprovider.TokenSource;
        }
    }
}
