/*
 * Sets up the Inventario destination provider. Url points at SaveAsync and UrlDelete at
 * DeleteAsync, both under BaseDestino, and Token comes from TokenDestino.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class InventarioDestino : ApiSyncProvider<Inventario>
	{
		public InventarioDestino(ConfigProvider configprovider) => init(configprovider);

		private void init(ConfigProvider configprovider)
		{
			// The sync parameter still takes OrigemCode and TypeCode, the same values the
			// Inventario source-side providers carry.
			this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
			{
				Codigo = configprovider.OrigemCode,
				Tipo = configprovider.TypeCode,
				RegistrosPacote = configprovider.RegisterNumber
			};
			this.GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/Inventario/DeleteAsync";
			this.GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/Inventario/SaveAsync";
			this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
			this.GetChangesEndPointInfo.Method = HttpMethod.Post;
			this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
		}
	}
}
