/*
 * Binds SyncOrchestrator to Marca for both source and destination types.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class MarcaOrchestrator : SyncOrchestrator<Marca, Marca> {}
}
