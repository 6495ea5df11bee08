/*
 * Closes the sync orchestrator over ComposticaoImposto for both type arguments, with an empty
 * constructor.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ComposicaoImpostoOrchestrator : SyncOrchestrator<ComposticaoImposto, ComposticaoImposto>
    {
		public ComposicaoImpostoOrchestrator():base() {}
    }
}
