/*
 * Runs one TipoCliente synchronization by giving a new orchestrator a TipoClienteCoreSource,
 * TipoClienteDestino and TipoClienteFinish, built from one ConfigProvider, and returning the
 * statistics of its Synchronize call.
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
	/// Classe TipoClienteJob
	/// </summary>
	public class TipoClienteJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
        public TipoClienteJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		 /// <summary>
		 /// Pass-through to ServicoConfig; both names read and write one value.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new TipoClienteOrchestrator
            {
                SourceProvider = new TipoClienteCoreSource(configprovider),
                DestinationProvider = new TipoClienteDestino(configprovider),
                FinishDestination = new TipoClienteFinish(configprovider)
            };

            // The caller waits for Synchronize to finish; exceptions are not caught here.
            return _orchestrator.Synchronize();
        }

        /// <summary>
        /// Only suppresses finalization; nothing is freed.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
