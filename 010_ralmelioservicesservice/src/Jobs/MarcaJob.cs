/*
 * Runs one Marca synchronization. A new MarcaOrchestrator receives a MarcaCoreSource, MarcaDestino
 * and MarcaFinish, each built from the caller's ConfigProvider, and its Synchronize result is
 * returned.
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
	/// Classe MarcaJob
	/// </summary>
	public class MarcaJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public MarcaJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Only suppresses finalization; ServicoConfig stays set and RunAsync still works
		/// afterwards.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // All three providers share the one configprovider passed to this call.
            var _orchestrator = new MarcaOrchestrator
            {
                SourceProvider = new MarcaCoreSource(configprovider),
                DestinationProvider = new MarcaDestino(configprovider),
                FinishDestination = new MarcaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
    }
}
