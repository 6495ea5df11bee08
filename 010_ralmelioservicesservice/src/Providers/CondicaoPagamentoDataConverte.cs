/*
 * Declares the CondicaoPagamento converter with no members beyond SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class CondicaoPagamentoDataConverte : SyncDataConverter<CondicaoPagamento, CondicaoPagamento>
    {
    }
}
