/*
 * Runs one Empresa synchronization by giving an orchestrator an EmpresaCoreSource, an
 * EmpresaDestino and an EmpresaFinish, each built from the same ConfigProvider, and returning the
 * orchestrator's statistics.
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
	/// Classe EmpresaJob
	/// </summary>
	public class EmpresaJob : IBase
	{
		public ServicoIntegracao ServicoConfig { get; set; }
		
		public EmpresaJob(ServicoIntegracao service)
		{
			this.ServicoConfig = service;
		}
		/// <summary>
		/// Dispose only suppresses finalization; it releases nothing and leaves ServicoConfig set.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);

		public ServicoIntegracao ConfigService
        {
			get { return this.ServicoConfig; }
			set { this.ServicoConfig = value; }
        }
        
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Providers are constructed in source, destination, finish order; if any constructor
            // throws, Synchronize never runs.
            var _orchestrator = new EmpresaOrchestrator
            {
                SourceProvider = new EmpresaCoreSource(configprovider),
                DestinationProvider = new EmpresaDestino(configprovider),
                FinishDestination = new EmpresaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
		}
    }
}
