using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to NCM on both sides.
    /// </summary>
    public class NCMDataConverte:SyncDataConverter<NCM, NCM>
    {
		public NCMDataConverte():base()
		{

		}
    }
}
