/*
 * Runs one TipoLancamentoCaixa synchronization. RunAsync wires a TipoLancamentoCaixaCoreSource,
 * TipoLancamentoCaixaDestino and TipoLancamentoCaixaFinish, all created from the caller's
 * ConfigProvider, into a fresh orchestrator and returns the statistics from Synchronize.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class TipoLancamentoCaixaJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// Dispose releases nothing; it only suppresses finalization, so the job can still be run
        /// afterwards.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        /// <summary>
        /// Keeps the service as passed, without a null check.
        /// </summary>
        public TipoLancamentoCaixaJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        /// <summary>
        /// Inicializa a sincronização de tipo de lançamento de caixa.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Providers are built source first, then destination, then finish; a throwing
            // constructor ends the call before Synchronize.
            var _orchestrator = new TipoLancamentoCaixaOrchestrator
            {
                SourceProvider = new TipoLancamentoCaixaCoreSource(configprovider),
                DestinationProvider = new TipoLancamentoCaixaDestino(configprovider),
                FinishDestination = new TipoLancamentoCaixaFinish(configprovider)
            };

            return _orchestrator.Synchronize();
        }
    }
}
