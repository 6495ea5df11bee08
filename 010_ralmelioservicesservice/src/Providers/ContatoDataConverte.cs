/*
 * Declares the Contato-to-Contato converter, adding no members to SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ContatoDataConverte : SyncDataConverter<Contato, Contato>
    {
    }
}
