/*
 * Declares the PrecoProduto converter, using PrecoProduto as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class PrecoProdutoDataConverte : SyncDataConverter<PrecoProduto, PrecoProduto>
    {
    }
}
