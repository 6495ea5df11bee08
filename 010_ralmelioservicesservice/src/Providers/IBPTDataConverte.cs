using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to IBPT for both type arguments.
    /// </summary>
    public class IBPTDataConverte:SyncDataConverter<IBPT, IBPT>
    {
		public IBPTDataConverte():base()
		{

		}
    }
}
