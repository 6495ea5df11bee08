/*
 * Runs one NaturezaOperacao synchronization. RunAsync hands a source, destination and finish
 * provider, built from one ConfigProvider, to a fresh orchestrator and returns the statistics its
 * Synchronize call reports.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
	public class NaturezaOperacaoJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public NaturezaOperacaoJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		
		 /// <summary>
		 /// Both ConfigService and ServicoConfig read and write the same backing value.
		 /// </summary>
		 public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Constructed per call, so the job holds no reference to the orchestrator or its
            // providers between runs.
            var _orchestrator = new NaturezaOperacaoOrchestrator
            {
                SourceProvider = new NaturezaOperacaoCoreSource(configprovider),
                DestinationProvider = new NaturezaOperacaoDestino(configprovider),
                FinishDestination = new NaturezaOperacaoFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
