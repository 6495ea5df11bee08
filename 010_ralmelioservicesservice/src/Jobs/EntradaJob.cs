/*
 * Runs one Entrada synchronization. Each RunAsync call builds a new EntradaOrchestrator from an
 * EntradaCoreSource, an EntradaDestino and an EntradaFinish that share the caller's
 * ConfigProvider, then returns the statistics from Synchronize.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class EntradaJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Initializes a new instance of the <see cref="EntradaJob"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public EntradaJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        /// <summary>
        /// ConfigService is a second name for ServicoConfig; a write through either is seen by
        /// both.
        /// </summary>
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de entrada.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // All three providers receive the same configprovider instance, and the orchestrator
            // is a local, so nothing from this run is kept on the job.
            var _orchestrator = new EntradaOrchestrator
            {
                SourceProvider = new EntradaCoreSource(configprovider),
                DestinationProvider = new EntradaDestino(configprovider),
                FinishDestination = new EntradaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
