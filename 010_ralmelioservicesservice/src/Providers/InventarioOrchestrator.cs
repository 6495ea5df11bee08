using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over Inventario for both type arguments, with no added
    /// behaviour.
    /// </summary>
    public class InventarioOrchestrator : SyncOrchestrator<Inventario, Inventario>
    {
		public InventarioOrchestrator(): base() {}
    }
}
