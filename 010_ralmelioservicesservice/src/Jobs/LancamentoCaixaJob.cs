/*
 * Runs one LancamentoCaixa synchronization by building a fresh orchestrator with a
 * LancamentoCaixaCoreSource, LancamentoCaixaDestino and LancamentoCaixaFinish, all created from
 * one ConfigProvider, and returning the statistics its Synchronize call produces.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class LancamentoCaixaJob : IBase
    {
        /// <summary>
        /// Stores the service without validation, so null is accepted.
        /// </summary>
        public LancamentoCaixaJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Alias of ServicoConfig; setting either one changes what both return.
        /// </summary>
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de lançamento de caixa.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            var _orchestrator = new LancamentoCaixaOrchestrator
            {
                SourceProvider = new LancamentoCaixaCoreSource(configprovider),
                DestinationProvider = new LancamentoCaixaDestino(configprovider),
                FinishDestination = new LancamentoCaixaFinish(configprovider)
            };

            // Blocks until Synchronize completes and passes on any exception it throws.
            return _orchestrator.Synchronize();
        }
    }
}
