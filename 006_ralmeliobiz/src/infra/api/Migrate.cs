/*
 * Supplies the Invoicy endpoint and schema addresses, plus a lookup from numeric status codes to
 * Portuguese descriptions. The two endpoint properties pass a setting key and a fallback address
 * to Configuracao. The three schema properties pass a fixed address to UriXsd. Nothing is cached,
 * so every read goes through those helpers again.
 */
using System.Collections.Generic;

namespace ralmelio.biz.infra.api
{
	public static partial class Migrate
	{
		#region Constants

		public static string UriProducao
		{
			get
			{
				return Configuracao("invoicy.UriProducao", "https://app.invoicy.com.br/arecepcao.aspx");
			}
		}

		public static string UriHomolog
		{
			get
			{
				return Configuracao("invoicy.UriHomolog", "https://homolog.invoicy.com.br/arecepcao.aspx");
			}
		}

		public static string UriXsdEmissao
		{
			get
			{
				return UriXsd("https://migrate.info/desenvolvedores/web/BR/InvoiCy/Brasil/Documentos/InvoicyNFeNFCe_v400.xsd");
			}
		}

		public static string UriXsdCancelamento
		{
			get
			{
				return UriXsd("http://invoicy.com.br/BR/InvoiCy/Brasil/Documentos/EventosNFe%204.0.xsd");
			}
		}

		public static string UriXsdInutilizacao
		{
			get
			{
				return UriXsd("http://invoicy.com.br/BR/InvoiCy/Brasil/Documentos/Inutilizacao_Envio_v4.00.xsd");
			}
		}

		#endregion

		/// <summary>
		/// Builds a new dictionary on every access, so a caller can change its copy without
		/// affecting other callers, but each lookup allocates again. Looking up a code that is not
		/// listed with the indexer throws KeyNotFoundException, so TryGetValue suits codes that
		/// come back from the service.
		/// </summary>
		public static Dictionary<int, string> Processamentos
		{
			get { return new Dictionary<int, string>()
			{
				{ 100, "Autorizado o uso da NF-e" },
				{ 101, "Cancelamento de NF-e homologado " },
				{ 102, "Inutilização de número homologado " },
				{ 103, "Lote recebido com sucesso" },
				{ 104, "Lote processado" },
				{ 105, "Lote em processamento" },
				{ 106, "Lote não localizado" },
				{ 107, "Serviço em Operação" },
				{ 108, "Serviço Paralisado Momentaneamente (curto prazo) " },
				{ 109, "Serviço Paralisado sem Previsão" },
				{ 110, "Uso Denegado" },
				{ 111, "Consulta cadastro com uma ocorrência" },
				{ 112, "Consulta cadastro com mais de uma ocorrência " },
				{ 124, "EPEC Autorizado" },
				{ 128, "Lote de Evento Processado" },
				{ 135, "Evento registrado e vinculado a NF-e" },
				{ 136, "Evento registrado, mas não vinculado a NF-e" },
				{ 137, "Nenhum documento localizado para o Destinatário " },
				{ 138, "Documento localizado para o Destinatário" },
				{ 139, "Pedido de Download processado" },
				{ 140, "Download disponibilizado" },
				{ 142, "Ambiente de Contingência EPEC bloqueado para o Emitente " },
				{ 150, "Autorizado o uso da NF-e, autorização fora de prazo" },
				{ 151, "Cancelamento de NF-e homologado fora de prazo" }
			}; }
		}
	}
}
