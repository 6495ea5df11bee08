/*
 * Declares the Variante converter, using Variante as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class VarianteDataConverte : SyncDataConverter<Variante, Variante>
    {
    }
}
