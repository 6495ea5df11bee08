using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over TipoCliente for both type arguments, adding no behaviour.
    /// </summary>
    public class TipoClienteOrchestrator : SyncOrchestrator<TipoCliente, TipoCliente>
    {
		public TipoClienteOrchestrator(): base() {}
    }
}
