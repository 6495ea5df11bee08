/*
 * Sets up the PedidoCompra destination provider. It points Url at SaveAsync and UrlDelete at
 * DeleteAsync under BaseDestino, and takes Token from TokenDestino instead of the source settings.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class PedidoCompraDestino : ApiSyncProvider<PedidoCompra>
	{
		public PedidoCompraDestino(ConfigProvider configprovider) => init(configprovider);

		private void init(ConfigProvider configprovider)
		{
			// This is built fresh for each instance from the same three config values that the
			// source-side PedidoCompra providers read.
			this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
			{
				Codigo = configprovider.OrigemCode,
				Tipo = configprovider.TypeCode,
				RegistrosPacote = configprovider.RegisterNumber
			};
			this.GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/PedidoCompra/DeleteAsync";
			this.GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/PedidoCompra/SaveAsync";
			this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
			this.GetChangesEndPointInfo.Method = HttpMethod.Post;
			this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
		}
	}
}
