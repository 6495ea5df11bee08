using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over NCM with an empty constructor.
    /// </summary>
    public class NCMOrchestrator : SyncOrchestrator<NCM, NCM>
    {
		public NCMOrchestrator(): base() {}
    }
}
