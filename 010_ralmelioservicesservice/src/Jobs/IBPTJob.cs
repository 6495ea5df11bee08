/*
 * Runs one IBPT synchronization by giving a new orchestrator an IBPTCoreSource, IBPTDestino and
 * IBPTFinish built from the same ConfigProvider and returning its statistics.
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
	/// Classe IBPT
	/// </summary>
	public class IBPTJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }	    
        public IBPTJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		 /// <summary>
		 /// Pass-through to ServicoConfig; both names share one stored value.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new IBPTOrchestrator
            {
                SourceProvider = new IBPTCoreSource(configprovider),
                DestinationProvider = new IBPTDestino(configprovider),
                FinishDestination = new IBPTFinish(configprovider)
            };

            // Nothing catches here, so an exception from Synchronize goes straight to the caller.
            return _orchestrator.Synchronize();
        }
        /// <summary>
        /// Suppresses finalization only.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
