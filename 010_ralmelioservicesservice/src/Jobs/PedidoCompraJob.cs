/*
 * Runs one PedidoCompra synchronization. RunAsync builds a new orchestrator from a
 * PedidoCompraCoreSource, a PedidoCompraDestino and, for the finish step, a
 * PedidoCompraDestinoFinish, all created from one ConfigProvider, and returns the statistics from
 * Synchronize.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class PedidoCompraJob : IBase
    {
        /// <summary>
        /// Stores the service as passed, with no null check.
        /// </summary>
        public PedidoCompraJob(ServicoIntegracao service)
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
        /// Inicializa a sincronização de pedido de compra.
        /// </summary>
        /// <param name="configprovider">The configprovider.</param>
        /// <returns></returns>
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // Every provider shares the configprovider given to this call, and the orchestrator is
            // discarded afterward, so no run state stays on the job.
            var _orchestrator = new PedidoCompraOrchestrator
            {
                SourceProvider = new PedidoCompraCoreSource(configprovider),
                DestinationProvider = new PedidoCompraDestino(configprovider),
                FinishDestination = new PedidoCompraDestinoFinish(configprovider)
            };

            // Returned synchronously; exceptions from Synchronize reach the caller.
            return _orchestrator.Synchronize();
        }
        public void Dispose() => GC.SuppressFinalize(this);
    }
}
