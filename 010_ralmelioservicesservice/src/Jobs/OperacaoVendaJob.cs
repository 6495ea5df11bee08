/*
 * Runs one OperacaoVenda synchronization by wiring source, destination and finish providers from
 * the same ConfigProvider into a fresh orchestrator and returning the statistics of its
 * Synchronize call.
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
	/// Classe OperacaoVendaJob
	/// </summary>
	public class OperacaoVendaJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public OperacaoVendaJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Only suppresses finalization; nothing is released.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		/// <summary>
		/// Alias for ServicoConfig, sharing its value.
		/// </summary>
		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new OperacaoVendaOrchestrator
            {
                SourceProvider = new OperacaoVendaCoreSource(configprovider),
                DestinationProvider = new OperacaoVendaDestino(configprovider),
                FinishDestination = new OperacaoVendaFinish(configprovider)
            };

            // The caller blocks until Synchronize returns; exceptions pass straight through.
            return _orchestrator.Synchronize();
		}
    }
}
