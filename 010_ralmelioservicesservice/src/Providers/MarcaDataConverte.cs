/*
 * Declares the Marca converter, using Marca as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class MarcaDataConverte : SyncDataConverter<Marca, Marca>
    {
    }
}
