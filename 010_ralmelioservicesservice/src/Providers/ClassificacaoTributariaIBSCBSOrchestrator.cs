/*
 * Closes the generic sync orchestrator over ClassificacaoTributariaIBSCBS for both type arguments,
 * adding nothing beyond the base constructor.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ClassificacaoTributariaIBSCBSOrchestrator : SyncOrchestrator<ClassificacaoTributariaIBSCBS, ClassificacaoTributariaIBSCBS>
    {
		public ClassificacaoTributariaIBSCBSOrchestrator(): base() {}
    }
}
