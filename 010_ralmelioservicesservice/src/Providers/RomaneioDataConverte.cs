using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to Romaneio for both type arguments.
    /// </summary>
    public class RomaneioDataConverte:SyncDataConverter<Romaneio, Romaneio>
    {
		public RomaneioDataConverte():base()
		{

		}
    }
}
