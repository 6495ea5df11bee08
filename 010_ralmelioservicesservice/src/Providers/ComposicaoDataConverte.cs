/*
 * Declares the Composicao-to-Composicao converter with no members beyond SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ComposicaoDataConverte : SyncDataConverter<Composicao, Composicao>
    {
    }
}
