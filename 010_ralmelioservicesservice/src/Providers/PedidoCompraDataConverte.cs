using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    /// <summary>
    /// Binds the base sync converter to PedidoCompra as both input and output type.
    /// </summary>
    public class PedidoCompraDataConverte : SyncDataConverter<PedidoCompra, PedidoCompra>
    {
		public PedidoCompraDataConverte():base()
		{

		}
    }
}
