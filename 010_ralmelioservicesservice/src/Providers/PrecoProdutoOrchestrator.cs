/*
 * Binds SyncOrchestrator to PrecoProduto for both source and destination types.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class PrecoProdutoOrchestrator : SyncOrchestrator<PrecoProduto, PrecoProduto> {}
}
