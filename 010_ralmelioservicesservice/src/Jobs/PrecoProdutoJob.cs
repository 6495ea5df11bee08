/*
 * Runs one PrecoProduto synchronization by giving a new orchestrator a PrecoProdutoCoreSource,
 * PrecoProdutoDestino and PrecoProdutoFinish, all built from the caller's ConfigProvider, and
 * returning its statistics.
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
	/// Classe PrecoProdutoJob
	/// </summary>
	public class PrecoProdutoJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		/// <summary>
		/// Null is accepted; the service is stored without a check.
		/// </summary>
		public PrecoProdutoJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Dispose only suppresses finalization.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Created afresh per call, so consecutive runs do not share an orchestrator.
            var _orchestrator = new PrecoProdutoOrchestrator
            {
                SourceProvider = new PrecoProdutoCoreSource(configprovider),
                DestinationProvider = new PrecoProdutoDestino(configprovider),
                FinishDestination = new PrecoProdutoFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
    }
}
