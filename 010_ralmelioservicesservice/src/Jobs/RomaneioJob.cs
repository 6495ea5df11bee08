/*
 * Runs one Romaneio synchronization. RunAsync wires a RomaneioCoreSource, RomaneioDestino and
 * RomaneioFinish, built from one ConfigProvider, into a new orchestrator and returns the
 * statistics from Synchronize.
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
	/// Classe RomaneioJob
	/// </summary>
	public class RomaneioJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
        public RomaneioJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		 /// <summary>
		 /// Reads and writes pass through to ServicoConfig, so the two never differ.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new RomaneioOrchestrator
            {
                SourceProvider = new RomaneioCoreSource(configprovider),
                DestinationProvider = new RomaneioDestino(configprovider),
                FinishDestination = new RomaneioFinish(configprovider)
            };

            // Blocking call; an exception from Synchronize is not caught here.
            return _orchestrator.Synchronize();
		}
        /// <summary>
        /// Releases nothing; it only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
