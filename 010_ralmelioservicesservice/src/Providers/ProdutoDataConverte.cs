/*
 * Declares the Produto-to-Produto converter, adding no members to SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ProdutoDataConverte : SyncDataConverter<Produto, Produto>
    {
    }
}
