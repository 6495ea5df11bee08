/*
 * Runs one NCM synchronization by wiring an NCMCoreSource, NCMDestino and NCMFinish, all from the
 * same ConfigProvider, into a new orchestrator and returning the statistics from Synchronize.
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
	/// Classe NCMJob
	/// </summary>
	public class NCMJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
        /// <summary>
        /// Null is accepted and stored as is; nothing checks the service here.
        /// </summary>
        public NCMJob(ServicoIntegracao service)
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
            var _orchestrator = new NCMOrchestrator
            {
                SourceProvider = new NCMCoreSource(configprovider),
                DestinationProvider = new NCMDestino(configprovider),
                FinishDestination = new NCMFinish(configprovider)
            };

            // Returned straight from Synchronize, synchronously, with any exception left to the
            // caller.
            return _orchestrator.Synchronize();
		}
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
