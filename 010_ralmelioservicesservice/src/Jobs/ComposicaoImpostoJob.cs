/*
 * Runs one ComposicaoImposto synchronization. RunAsync wires a source, a destination and a finish
 * provider, each built from the same ConfigProvider, into a new orchestrator and hands back the
 * statistics from its Synchronize call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class ComposicaoImpostoJob : IBase
    {
        /// <summary>
        /// The service is stored as given, with no null check, so a null argument is accepted and
        /// kept.
        /// </summary>
        public ComposicaoImpostoJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ServicoConfig { get; set; }
        /// <summary>
        /// Propriedade que retorna o ConfigService.
        /// </summary>
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de composição de imposto.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new ComposicaoImpostoOrchestrator
            {
                SourceProvider = new ComposicaoImpostoCoreSource(configprovider),
                DestinationProvider = new ComposicaoImpostoDestino(configprovider),
                FinishDestination = new ComposicaoImpostoFinish(configprovider)
            };

            // Returns the statistics object directly, not a task, so the caller waits until
            // Synchronize finishes, and any exception from it propagates.
            return _orchestrator.Synchronize();
        }
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
