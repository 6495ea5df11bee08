/*
 * Declares the OperacaoVenda converter, using OperacaoVenda as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class OperacaoVendaDataConverte : SyncDataConverter<OperacaoVenda, OperacaoVenda>
    {
    }
}
