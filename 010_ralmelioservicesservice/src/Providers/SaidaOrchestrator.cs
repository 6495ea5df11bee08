using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Closes the sync orchestrator over Saida with an empty constructor.
    /// </summary>
    public class SaidaOrchestrator : SyncOrchestrator<Saida, Saida>
    {
		public SaidaOrchestrator(): base() {}
    }
}
