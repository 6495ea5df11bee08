/*
 * Runs one Estoque synchronization. RunAsync builds an EstoqueOrchestrator with an
 * EstoqueCoreSource, EstoqueDestino and EstoqueFinish created from the caller's ConfigProvider and
 * returns the statistics from Synchronize.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class EstoqueJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// Only tells the runtime to skip finalization of this instance; no resource is released
        /// and the job can still be run afterwards.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Initializes a new instance of the <see cref="EstoqueJob"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public EstoqueJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // A new orchestrator per call means repeated runs share no state through this job.
            var _orchestrator = new EstoqueOrchestrator
            {
                SourceProvider = new EstoqueCoreSource(configprovider),
                DestinationProvider = new EstoqueDestino(configprovider),
                FinishDestination = new EstoqueFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
