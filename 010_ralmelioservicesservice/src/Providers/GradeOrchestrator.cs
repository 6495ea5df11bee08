/*
 * Declares the Grade orchestrator, adding no members to SyncOrchestrator.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class GradeOrchestrator : SyncOrchestrator<Grade, Grade>
    {
    }
}
