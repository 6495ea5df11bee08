using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to Inventario as both its input and output type.
    /// </summary>
    public class InventarioDataConverte:SyncDataConverter<Inventario, Inventario>
    {
		public InventarioDataConverte():base()
		{

		}
    }
}
