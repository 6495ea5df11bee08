/*
 * Runs one Grupo synchronization. Each RunAsync call wires a GrupoCoreSource, a GrupoDestino and a
 * GrupoFinish, all built from the caller's ConfigProvider, into a fresh GrupoOrchestrator and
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
    /// <summary>
    /// Classe GrupoJob
    /// </summary>
    public class GrupoJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Initializes a new instance of the <see cref="GrupoJob"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public GrupoJob(ServicoIntegracao service)
        {
            // The service is stored unchecked, so a null argument is kept as is.
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Initializer order fixes construction order: source, then destination, then finish; a
            // throwing constructor stops the run before Synchronize.
            var _orchestrator = new GrupoOrchestrator
            {
                SourceProvider = new GrupoCoreSource(configprovider),
                DestinationProvider = new GrupoDestino(configprovider),
                FinishDestination = new GrupoFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
