/*
 * Declares the VarianteBasica converter, using VarianteBasica as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class VarianteBasicaDataConverte : SyncDataConverter<VarianteBasica, VarianteBasica>
    {
    }
}
