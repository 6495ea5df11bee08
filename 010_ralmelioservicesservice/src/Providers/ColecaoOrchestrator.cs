/*
 * Declares the Colecao orchestrator, adding no members to SyncOrchestrator.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ColecaoOrchestrator : SyncOrchestrator<Colecao, Colecao>
    {
    }
}
