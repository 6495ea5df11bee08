/*
 * Runs one Inventario synchronization. RunAsync wires an InventarioCoreSource, InventarioDestino
 * and InventarioFinish, which share the caller's ConfigProvider, into a new orchestrator and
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
	/// Classe InventárioJob
	/// </summary>
	public class InventarioJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
        public InventarioJob(ServicoIntegracao service)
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
            // The orchestrator lives only for this call, so consecutive runs keep no state on the
            // job.
            var _orchestrator = new InventarioOrchestrator
            {
                SourceProvider = new InventarioCoreSource(configprovider),
                DestinationProvider = new InventarioDestino(configprovider),
                FinishDestination = new InventarioFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
        /// <summary>
        /// Dispose releases nothing; it only suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
