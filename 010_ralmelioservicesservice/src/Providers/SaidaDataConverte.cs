using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to Saida for both type arguments.
    /// </summary>
    public class SaidaDataConverte:SyncDataConverter<Saida, Saida>
    {
		public SaidaDataConverte():base()
		{

		}
    }
}
