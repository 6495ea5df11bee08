/*
 * Runs one SerieNF synchronization by wiring a SerieNFCoreSource, SerieNFDestino and
 * SerieNFFinish, all from the same ConfigProvider, into a fresh orchestrator and returning its
 * Synchronize statistics.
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
	/// Classe SerieNFJob
	/// </summary>
	public class SerieNFJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public SerieNFJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		 /// <summary>
		 /// Alias for ServicoConfig; a set through either is visible through both.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Suppresses finalization only.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new SerieNFOrchestrator
            {
                SourceProvider = new SerieNFCoreSource(configprovider),
                DestinationProvider = new SerieNFDestino(configprovider),
                FinishDestination = new SerieNFFinish(configprovider)
            };

            // Returns synchronously, and exceptions from Synchronize propagate to the caller.
            return _orchestrator.Synchronize();
		}
    }
}
