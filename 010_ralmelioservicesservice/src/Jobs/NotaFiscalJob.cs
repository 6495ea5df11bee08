/*
 * Runs one NotaFiscal synchronization by giving a new orchestrator a NotaFiscalCoreSource,
 * NotaFiscalDestino and NotaFiscalFinish, all built from the caller's ConfigProvider, and
 * returning the statistics from Synchronize.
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
	/// Classe NotaFiscalJob
	/// </summary>
	public class NotaFiscalJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }

        public NotaFiscalJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Dispose frees nothing; it only suppresses finalization of this instance.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new NotaFiscalOrchestrator
            {
                SourceProvider = new NotaFiscalCoreSource(configprovider),
                DestinationProvider = new NotaFiscalDestino(configprovider),
                FinishDestination = new NotaFiscalFinish(configprovider)
            };

            // The local only holds the result for the return below; it is not inspected or
            // changed, and exceptions from Synchronize propagate.
            var syncoperation = _orchestrator.Synchronize();

            return syncoperation;
        }
    }
}
