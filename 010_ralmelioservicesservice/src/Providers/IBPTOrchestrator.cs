using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over IBPT with an empty constructor.
    /// </summary>
    public class IBPTOrchestrator : SyncOrchestrator<IBPT, IBPT>
    {
		public IBPTOrchestrator(): base() {}
    }
}
