using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over PedidoCompra for both type arguments, adding no behaviour.
    /// </summary>
    public class PedidoCompraOrchestrator : SyncOrchestrator<PedidoCompra, PedidoCompra>
    {
		public PedidoCompraOrchestrator(): base() {}
    }
}
