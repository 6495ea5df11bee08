/*
 * Runs one Saida synchronization. Each RunAsync call builds a SaidaOrchestrator with a
 * SaidaCoreSource, SaidaDestino and SaidaFinish that all receive the caller's ConfigProvider, and
 * returns the statistics its Synchronize call produces.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class SaidaJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// Only suppresses finalization; ServicoConfig stays set and the job can still run.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Initializes a new instance of the <see cref="SaidaJob"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public SaidaJob(ServicoIntegracao service)
        {
            // No null check, so a null service is stored as is.
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de saída.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Constructed in source, destination, finish order; if any constructor throws,
            // Synchronize is never reached.
            var _orchestrator = new SaidaOrchestrator
            {
                SourceProvider = new SaidaCoreSource(configprovider),
                DestinationProvider = new SaidaDestino(configprovider),
                FinishDestination = new SaidaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
