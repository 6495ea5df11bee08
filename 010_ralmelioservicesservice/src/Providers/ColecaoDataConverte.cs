/*
 * Declares the Colecao-to-Colecao converter, adding no members to SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ColecaoDataConverte : SyncDataConverter<Colecao, Colecao>
    {
    }
}
