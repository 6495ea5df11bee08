using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    /// <summary>
    /// Job for entry and exit types. The job only wires providers together. The work of reading,
    /// writing and finishing happens in the orchestrator.
    /// </summary>
    public class TipoEntradaSaidaJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// The class owns nothing to free, so Dispose does nothing beyond suppressing finalization.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Initializes a new instance of the <see cref="TipoEntradaSaidaJob"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public TipoEntradaSaidaJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            // ConfigService and ServicoConfig are the same value under two names.
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de tipo de entrada e saída.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Each call builds a new orchestrator with providers that share the given
            // configprovider, and then returns Synchronize's statistics.
            var _orchestrator = new TipoEntradaSaidaOrchestrator
            {
                SourceProvider = new TipoEntradaSaidaCoreSource(configprovider),
                DestinationProvider = new TipoEntradaSaidaDestino(configprovider),
                FinishDestination = new TipoEntradaSaidaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
