/*
 * Declares the CodigoBarra orchestrator with no members beyond SyncOrchestrator.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class CodigoBarraOrchestrator : SyncOrchestrator<CodigoBarra, CodigoBarra>
    {
    }
}
