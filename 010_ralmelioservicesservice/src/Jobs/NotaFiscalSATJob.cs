/*
 * Runs one NotaFiscalSAT synchronization. RunAsync wires a NotaFiscalSATCoreSource,
 * NotaFiscalSATDestino and NotaFiscalSATFinish, which share one ConfigProvider, into a new
 * orchestrator and returns what Synchronize reports.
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
	/// Classe Nota Fiscal SAT Job
	/// </summary>
	public class NotaFiscalSATJob : IBase
	{
		
		public ServicoIntegracao ServicoConfig { get; set; }
		
		/// <summary>
		/// The service is kept unchecked, so passing null is allowed here.
		/// </summary>
		public NotaFiscalSATJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		
		/// <summary>
		/// Forwards to ServicoConfig.
		/// </summary>
		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Source, destination and finish are built in that order; a constructor failure aborts
            // before Synchronize.
            var _orchestrator = new NotaFiscalSATOrchestrator
            {
                SourceProvider = new NotaFiscalSATCoreSource(configprovider),
                DestinationProvider = new NotaFiscalSATDestino(configprovider),
                FinishDestination = new NotaFiscalSATFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
    }
}
