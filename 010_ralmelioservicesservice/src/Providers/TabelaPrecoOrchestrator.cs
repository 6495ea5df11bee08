/*
 * Binds SyncOrchestrator to TabelaPreco for both source and destination types.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class TabelaPrecoOrchestrator : SyncOrchestrator<TabelaPreco, TabelaPreco> {}
}
