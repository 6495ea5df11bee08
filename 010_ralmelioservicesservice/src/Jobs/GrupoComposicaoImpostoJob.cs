/*
 * Runs one GrupoComposicaoImposto synchronization by assembling source, destination and finish
 * providers from a single ConfigProvider into a new orchestrator and returning the statistics its
 * Synchronize call yields.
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
	/// Classe GrupoComposicaoImpostoJob
	/// </summary>
	public class GrupoComposicaoImpostoJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public GrupoComposicaoImpostoJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		
		 /// <summary>
		 /// Reads and writes go straight to ServicoConfig, so both properties always hold the same
		 /// value.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new GrupoComposicaoImpostoOrchestrator
            {
                SourceProvider = new GrupoComposicaoImpostoCoreSource(configprovider),
                DestinationProvider = new GrupoComposicaoImpostoDestino(configprovider),
                FinishDestination = new GrupoComposicaoImpostoFinish(configprovider)
            };

            // Returns synchronously; the statistics come straight from Synchronize with no further
            // processing.
            return _orchestrator.Synchronize();
		}
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
