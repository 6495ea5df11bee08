using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to TipoCliente as both input and output type.
    /// </summary>
    public class TipoClienteDataConverte:SyncDataConverter<TipoCliente, TipoCliente>
    {
		public TipoClienteDataConverte():base()
		{

		}
    }
}
