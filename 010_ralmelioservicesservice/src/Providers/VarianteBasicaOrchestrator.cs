/*
 * Binds SyncOrchestrator to VarianteBasica for both source and destination types.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class VarianteBasicaOrchestrator : SyncOrchestrator<VarianteBasica, VarianteBasica> {}
}
