/*
 * Runs one Unidade synchronization by wiring a UnidadeCoreSource, UnidadeDestino and
 * UnidadeFinish, all from one ConfigProvider, into a new orchestrator and returning the statistics
 * its Synchronize call produces.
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
	/// Classe UnidadeJob
	/// </summary>
	public class UnidadeJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public UnidadeJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Suppresses finalization only.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		/// <summary>
		/// Alias for ServicoConfig; both properties share one stored value.
		/// </summary>
		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new UnidadeOrchestrator
            {
                SourceProvider = new UnidadeCoreSource(configprovider),
                DestinationProvider = new UnidadeDestino(configprovider),
                FinishDestination = new UnidadeFinish(configprovider)
            };

            // Synchronous return; exceptions from Synchronize reach the caller.
            return _orchestrator.Synchronize();
		}
    }
}
