/*
 * Sets up a ClassificacaoTributariaIBSCBS destination provider whose Url targets SaveAsync and
 * whose UrlDelete targets DeleteAsync, both under BaseDestino, with Token from TokenDestino. The
 * source and finish providers read BaseSource and TokenSource instead.
 */
using System;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using System.Net.Http;

namespace ralmelio.services.service.Providers
{
    public class ClassificacaoTributariaIBSCBSDestino : ApiSyncProvider<ClassificacaoTributariaIBSCBS>
	{
		public ClassificacaoTributariaIBSCBSDestino(ConfigProvider configprovider) => init(configprovider);

		private void init(ConfigProvider configprovider)
		{
			this.GetChangesEndPointInfo.SyncParameter = new ServicoIntegracaoOrigemDestino()
			{
				Codigo = configprovider.OrigemCode,
				Tipo = configprovider.TypeCode,
				RegistrosPacote = configprovider.RegisterNumber
			};
			// With BaseDestino "B", UrlDelete becomes
			// "B/ClassificacaoTributariaIBSCBS/DeleteAsync".
			this.GetChangesEndPointInfo.UrlDelete = configprovider.BaseDestino + "/ClassificacaoTributariaIBSCBS/DeleteAsync";
			this.GetChangesEndPointInfo.Url = configprovider.BaseDestino + "/ClassificacaoTributariaIBSCBS/SaveAsync";
			this.GetChangesEndPointInfo.UrlBase = configprovider.BaseDestino ?? "";
			this.GetChangesEndPointInfo.Method = HttpMethod.Post;
			this.GetChangesEndPointInfo.Token = configprovider.TokenDestino;
		}
	}
}
