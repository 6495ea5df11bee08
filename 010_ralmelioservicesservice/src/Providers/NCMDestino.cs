/*
 * Sets up the NCM destination provider. Url targets "/NCM/SaveAsync" and UrlDelete targets
 * "/NCM/DeleteAsync", both under BaseDestino, with Token from TokenDestino.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class NCMDestino : ApiSyncProvider<NCM>
	{
		public NCMDestino(ConfigProvider configprovider) => init(configprovider);

		private void init(ConfigProvider configprovider)
		{
			this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
			{
				Codigo = configprovider.OrigemCode,
				Tipo = configprovider.TypeCode,
				RegistrosPacote = configprovider.RegisterNumber
			};
			this.GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/NCM/DeleteAsync";
			this.GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/NCM/SaveAsync";
			// With BaseDestino "D", Url is "D/NCM/SaveAsync", UrlDelete is "D/NCM/DeleteAsync" and
			// UrlBase is "D". If BaseDestino is null, UrlBase becomes empty.
			this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
			this.GetChangesEndPointInfo.Method = HttpMethod.Post;
			this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
		}
	}
}
