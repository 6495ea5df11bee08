/*
 * Runs one EspecieSerie synchronization by wiring a source, destination and finish provider, all
 * from one ConfigProvider, into a new orchestrator and returning what its Synchronize call
 * reports.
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
	/// Classe EspecieSerieJob
	/// </summary>
	public class EspecieSerieJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		/// <summary>
		/// Keeps the service exactly as passed; null is accepted without a check.
		/// </summary>
		public EspecieSerieJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		public void Dispose() => GC.SuppressFinalize(this);

		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new EspecieSerieOrchestrator
            {
                SourceProvider = new EspecieSerieCoreSource(configprovider),
                DestinationProvider = new EspecieSerieDestino(configprovider),
                FinishDestination = new EspecieSerieFinish(configprovider)
            };

            // The call blocks until Synchronize returns, and its exceptions reach the caller since
            // nothing here catches them.
            return _orchestrator.Synchronize();
		}
    }
}
