/*
 * Runs one TabelaPreco synchronization. RunAsync hands a TabelaPrecoCoreSource, TabelaPrecoDestino
 * and TabelaPrecoFinish, which share the caller's ConfigProvider, to a new orchestrator and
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
	/// Classe TabelaPrecoJob
	/// </summary>
	public class TabelaPrecoJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		/// <summary>
		/// Stores the service as given; null is not rejected.
		/// </summary>
		public TabelaPrecoJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Only suppresses finalization.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // A new orchestrator per call, so the job carries no orchestrator from one run to the
            // next.
            var _orchestrator = new TabelaPrecoOrchestrator
            {
                SourceProvider = new TabelaPrecoCoreSource(configprovider),
                DestinationProvider = new TabelaPrecoDestino(configprovider),
                FinishDestination = new TabelaPrecoFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
    }
}
