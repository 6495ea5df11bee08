using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over Romaneio with an empty constructor.
    /// </summary>
    public class RomaneioOrchestrator : SyncOrchestrator<Romaneio, Romaneio>
    {
		public RomaneioOrchestrator(): base() {}
    }
}
