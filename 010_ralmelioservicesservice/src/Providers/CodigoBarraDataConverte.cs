/*
 * Declares the CodigoBarra-to-CodigoBarra converter, which adds no members to SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class CodigoBarraDataConverte : SyncDataConverter<CodigoBarra, CodigoBarra>
    {
    }
}
