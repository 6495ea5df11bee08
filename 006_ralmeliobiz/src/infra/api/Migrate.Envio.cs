/*
 * Builds three XML requests from a NotaFiscal: a cancellation event, a voiding of its number, and
 * a status query. Each builder runs ValidateFiscal first and passes its markup through
 * EnveloparXml. EnviarSefaz takes one of these strings, can check it against an XSD, and signs the
 * header with an MD5 of the CNPJ key plus the same text. It sends the request through the
 * generated recepcao SOAP client and saves copies of the request and the reply. The first returned
 * document is then read into a MigrateRetorno.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using System.Data.OleDb;
using data = ralmelio.data;
using ralmelio.data;
using System.Transactions;
using System.Data.SqlClient;
using System.Xml;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Xml.XPath;
using ralmelio.biz.InvoiCyRecepcao;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using ralmelio.biz;
using System.Xml.Schema;

namespace ralmelio.biz.infra.api
{
    using NotaFiscal = ralmelio.entities.NotaFiscal;
    public static partial class Migrate
    {

        /// <summary>
        /// Model "55" maps to NFe and every other model to NFCe. The event type 110111 and sequence
        /// 1 are fixed in the template, and the reason is the only free text. Series leading zeros
        /// are stripped, so "001" becomes "1".
        /// </summary>
        public static string GerarXmlCancelamento(NotaFiscal item)
        {
            ValidateFiscal(item);

            var notaSerie = item.Serie.Codigo?.Trim().ToJustNumbers();
            notaSerie = notaSerie.TrimStart("0".ToCharArray());

            var xml =
                @"
				<EnvioEvento>
					<ModeloDocumento>{0}</ModeloDocumento>
					<Versao>1.0</Versao>
					<Evento>
						<NtfCnpjEmissor>{1}</NtfCnpjEmissor>
						<NtfNumero>{2}</NtfNumero>
						<NtfSerie>{3}</NtfSerie>
						<tpAmb>{4}</tpAmb>
						<ChaAcesso>{5}</ChaAcesso>
						<EveInf>
							<EveDh>{6}</EveDh>
							<EveFusoHorario>{7}</EveFusoHorario>
							<EveTp>110111</EveTp>
							<EvenSeq>1</EvenSeq>
							<Evedet>
								<EveDesc>Cancelamento</EveDesc>
								<EvexJust>{8}</EvexJust>
								<EvenProt>0</EvenProt>
							</Evedet>
						</EveInf>
					</Evento>
				</EnvioEvento>";

            // The timestamp is local time without an offset, and the offset goes separately in
            // EveFusoHorario via "zzz" (for example "-03:00"). The reason is escaped with
            // SecurityElement.Escape because it lands inside markup. A '&' becomes "&amp;".
            xml = String.Format(xml,
              item.NumeroModeloFiscal == "55" ? "NFe" : "NFCe",
              item.Emitente.CNPJ?.ToJustNumbers(),
              item.Codigo?.Trim().ToJustNumbers(),
              notaSerie,
              (Int32)item.Emitente.Filial.Migrate.TipoAmbiente.Value,
              item.Sefaz.Chave.Trim(),
              DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
              DateTime.Now.ToString("zzz"),
              System.Security.SecurityElement.Escape(item.Sefaz?.Cancelamento?.Motivo?.Trim())
                );

            xml = EnveloparXml(xml);

            return xml;
        }

        /// <summary>
        /// Both NumeroInicial and NumeroFinal take the same trimmed Codigo, so the request covers a
        /// range of exactly one number. Only "65" maps to NFCe here and anything else to NFe,
        /// whereas the cancel and query builders test for "55". A model of "57" therefore yields
        /// NFe here but NFCe there.
        /// </summary>
        public static string GerarXmlInutilizacao(NotaFiscal item)
        {
            ValidateFiscal(item);

            var notaSerie = item.Serie.Codigo?.Trim().ToJustNumbers();
            notaSerie = notaSerie.TrimStart("0".ToCharArray());

            var xml = string.Format(@"
                <Inutilizacao>
                    <ModeloDocumento>{0}</ModeloDocumento>
                    <Versao>4.00</Versao>
                    <CnpjEmissor>{1}</CnpjEmissor>
                    <tpAmb>{2}</tpAmb>
                    <NumeroInicial>{3}</NumeroInicial>
                    <NumeroFinal>{4}</NumeroFinal>
                    <Serie>{5}</Serie>
                    <Justificativa>{6}</Justificativa>
                </Inutilizacao>",
              item.NumeroModeloFiscal == "65" ? "NFCe" : "NFe",
              item.Emitente.CNPJ.ToJustNumbers(),
              (Int32)item.Emitente.Filial.Migrate.TipoAmbiente.Value,
              item.Codigo.Trim(),
              item.Codigo.Trim(),
              notaSerie,
              System.Security.SecurityElement.Escape(item.Sefaz.Inutilizacao.Motivo.Trim())

                );

            xml = EnveloparXml(xml);


            return xml;
        }

        /// <summary>
        /// Unlike the cancel and voiding builders, this one inserts the code, series and key
        /// exactly as stored. They are not trimmed, not reduced to digits and lose no leading
        /// zeros. When TipoAmbiente has no value, the environment defaults to 2.
        /// </summary>
        public static string GerarXmlConsulta(NotaFiscal item)
        {

            ValidateFiscal(item);

            var xml = @"
				<Consulta>
                    <ModeloDocumento>{0}</ModeloDocumento>
                    <Versao>4.00</Versao>
                    <tpAmb>{1}</tpAmb>
                    <CnpjEmissor>{2}</CnpjEmissor>
                    <NumeroInicial>{3}</NumeroInicial>
                    <NumeroFinal>{4}</NumeroFinal>
                    <Serie>{5}</Serie>
                    <ChaveAcesso>{6}</ChaveAcesso>
                </Consulta>
            ";

            xml = String.Format(xml,
                item.NumeroModeloFiscal == "55" ? "NFe" : "NFCe",
                ((Int32?)item.Emitente.Filial.Migrate.TipoAmbiente ?? 2),
                item.Emitente.CNPJ.ToJustNumbers(),
                item.Codigo,
                item.Codigo,
                item.Serie.Codigo,
                item.Sefaz.Chave
                );

            xml = EnveloparXml(xml);

            return xml;
        }      

        /// <summary>
        /// The key is prefixed to the trimmed XML, encoded as UTF-8 and hashed. The 16 digest bytes
        /// are written as 32 lowercase hex characters, with a byte 0x0A becoming "0a". Because of
        /// the trim, leading or trailing whitespace in the XML does not change the hash.
        /// </summary>
        private static String GeraHashMD5(String xml, String chaveCNPJ)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(chaveCNPJ + xml.Trim()));

                var sb = new StringBuilder();
                for (var i = 0; i < bytes.Length; i++)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Pass the exact string produced by a Gerar method. The same text is both hashed into
        /// EmpCK and sent as Documento, so any change between the two would make them disagree.
        /// Schema problems come back as a BusinessException whose message ends with the XML that
        /// was checked.
        /// </summary>
        public static MigrateRetorno EnviarSefaz(string xmlEnvio, string chaveCNPJ, MigrateTipoAmbiente? tipoAmbiente, string uriXsd = null)
        {
            if (uriXsd.ToHasValue())
            {
                try
                {
                    new Helper.Xml().Validar(xmlEnvio, uriXsd);
                }
                catch (Exception ex)
                {
                    throw new BusinessException(ex.Message + "\r\n" + xmlEnvio);
                }
            }

            var recepcao = new ralmelio.biz.InvoiCyRecepcao.recepcao();
            // Only ambiente 1 selects UriProducao. Null becomes 2 and, like any other value,
            // selects UriHomolog.
            recepcao.Url = ((Int32?)tipoAmbiente ?? 2) == 1 ? UriProducao : UriHomolog;
            ralmelio.biz.InvoiCyRecepcao.recepcao test = recepcao;
            InvoiCy invoi = new InvoiCy();
            // EmpCK is the MD5 of chaveCNPJ plus the trimmed xmlEnvio, computed by GeraHashMD5.
            invoi.Cabecalho = new ralmelio.biz.InvoiCyRecepcao.InvoiCyRecepcaoCabecalho()
            {
                EmpPK = "YOUR_EMP_PK",
                EmpCO = string.Empty,
                EmpCK = GeraHashMD5(xmlEnvio, chaveCNPJ)
            };

            // A single item carries the document. Its parameters ask, all with "S", for situation,
            // full XML, XML link, PDF as Base64, PDF link and events, which is what the XPath
            // reads further down look for.
            invoi.Dados = new ralmelio.biz.InvoiCyRecepcao.InvoiCyRecepcaoDadosItem[]
            {               

                new ralmelio.biz.InvoiCyRecepcao.InvoiCyRecepcaoDadosItem()
                {
                    Documento = xmlEnvio,
                    Parametros = "<ParametrosConsulta><Situacao>S</Situacao><XMLCompleto>S</XMLCompleto><XMLLink>S</XMLLink><PDFBase64>S</PDFBase64><PDFLink>S</PDFLink><Eventos>S</Eventos></ParametrosConsulta>"
                }

            };

            invoi.Informacoes = new ralmelio.biz.InvoiCyRecepcao.InvoiCyRecepcaoInformacoes()
            {
                Texto = ""
            };

            ralmelio.biz.InvoiCyRecepcao.Invoicyretorno retorno = test.Execute(invoi);

            // Only the first message and, below, its first document are used. A missing message, a
            // missing document or a null document body each end in a BusinessException that
            // includes the message code and description where one exists.
            var retornoBD = retorno.Mensagem?.FirstOrDefault();

            if (retornoBD == null)
                throw new BusinessException("O serviço de mensageria da Migrate não retornou nenhuma mensagem.");

            var documento = retornoBD.Documentos?.FirstOrDefault();

            if (documento == null)
                throw new BusinessException($"O serviço de mensageria da Migrate não retornou nenhum documento. {retornoBD.Codigo} {retornoBD.Descricao}");

            var result = documento.Documento;

            if (result == null)
                throw new BusinessException($"O serviço de mensageria da Migrate não retornou nenhum documento. {retornoBD.Codigo} {retornoBD.Descricao}");

            // The request and reply overwrite the same two fixed file names in PastaXml on every
            // call. Any failure while creating the folder or writing the files is ignored, so
            // parsing the reply still goes ahead.
            try
            {
                var path = PastaXml;

                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);

                System.IO.File.WriteAllText($"{path}/ralmelio.app-envio-sefaz.xml", xmlEnvio);
                System.IO.File.WriteAllText($"{path}/ralmelio.app-retorno-sefaz.xml", result);
            }
            catch { }

            // The prefix b2u is bound to whatever namespace the reply's root uses, so
            // //b2u:Documento matches. The child names are queried without a prefix, which under
            // XPath matches only elements in no namespace.
            var xd = XDocument.Parse(result);
            var nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("b2u", xd.Root.Name.NamespaceName);

            // Several fields read two alternative element names joined through ToDefault, for
            // example DocPDFBase64 and DocPDF, or Situacao/SitCodigo and DocSitCodigo. Each event
            // item's sequence and type are converted with ToInt32(0). Missing elements leave the
            // string fields null through ?.Value, and when no EventosItem exists the event list is
            // empty.
            var resultBanco = new MigrateRetorno()
            {
                Mensagem = new MigrateRetornoMensagem()
                {
                    Codigo = retornoBD.Codigo,
                    Descricao = retornoBD.Descricao
                },
                Documento = new MigrateRetornoDocumento()
                {
                    Modelo = xd.XPathSelectElement("//b2u:Documento/DocModelo", nsmgr)?.Value,
                    Numero = xd.XPathSelectElement("//b2u:Documento/DocNumero", nsmgr)?.Value,
                    Serie = xd.XPathSelectElement("//b2u:Documento/DocSerie", nsmgr)?.Value,
                    Chave = xd.XPathSelectElement("//b2u:Documento/DocChaAcesso", nsmgr)?.Value,
                    Protocolo = xd.XPathSelectElement("//b2u:Documento/DocProtocolo", nsmgr)?.Value,
                    PDFBase64 = (xd.XPathSelectElement("//b2u:Documento/DocPDFBase64", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocPDF", nsmgr)?.Value),
                    PDFDownload = (xd.XPathSelectElement("//b2u:Documento/DocPDFDownload", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocPDFLink", nsmgr)?.Value),
                    XmlBase64 = (xd.XPathSelectElement("//b2u:Documento/DocXmlBase64", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocXML", nsmgr)?.Value),
                    XmlDownload = (xd.XPathSelectElement("//b2u:Documento/DocXmlDownload", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocXMLLink", nsmgr)?.Value),
                    DataHoraAutorizacao = xd.XPathSelectElement("//b2u:Documento/DocDhAut", nsmgr)?.Value,
                    Impressora = xd.XPathSelectElement("//b2u:Documento/DocImpressora", nsmgr)?.Value,
                    Situacao = new MigrateRetornoMensagem()
                    {
                        Codigo = (xd.XPathSelectElement("//b2u:Documento/Situacao/SitCodigo", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocSitCodigo", nsmgr)?.Value).ToInt32(32),
                        Descricao = (xd.XPathSelectElement("//b2u:Documento/Situacao/SitDescricao", nsmgr)?.Value).ToDefault(xd.XPathSelectElement("//b2u:Documento/DocSitDescricao", nsmgr)?.Value),
                    },
                    Eventos = xd.XPathSelectElements("//b2u:Documento/Eventos/EventosItem", nsmgr)
                        .Select(a => new MigrateEvento()
                        {
                            DocEvenSeq = (a.Element("DocEvenSeq")?.Value).ToInt32(0),
                            DocEveTp = (a.Element("DocEveTp")?.Value).ToInt32(0),
                            DocEveXML = a.Element("DocEveXML")?.Value,
                            DocEveXMLLink = a.Element("DocEveXMLLink")?.Value,
                            cStat = a.Element("cStat")?.Value,
                            DocEveDescricao = a.Element("DocEveDescricao")?.Value,
                            DocEveId = a.Element("DocEveId")?.Value,
                            DocEvePDF = a.Element("DocEvePDF")?.Value,
                            DocEvePDFLink = a.Element("DocEvePDFLink")?.Value,
                        }).ToList() ?? new List<MigrateEvento>()
                }
            };


            return resultBanco;
        }
    }


    /// <summary>
    /// Result of EnviarSefaz. It holds the code and description of the first message together with
    /// the document parsed from its reply.
    /// </summary>
    public class MigrateRetorno
    {
        public virtual MigrateRetornoMensagem Mensagem { get; set; }

        public virtual MigrateRetornoDocumento Documento { get; set; }
    }

    /// <summary>
    /// Filled from the reply's Documento element, with every value kept as the raw text.
    /// EnviarSefaz does not set PDFCaminho or XmlCaminho.
    /// </summary>
    public class MigrateRetornoDocumento
    {
        public string Modelo { get; set; }
        public string Numero { get; set; }
        public string Serie { get; set; }
        public string Chave { get; set; }
        public string Protocolo { get; set; }
        public string PDFBase64 { get; set; }
        public string PDFDownload { get; set; }
        public string DataHoraAutorizacao { get; set; }
        public string XmlBase64 { get; set; }
        public string XmlDownload { get; set; }
        public string Impressora { get; set; }
        public string PDFCaminho { get; set; }
        public string XmlCaminho { get; set; }

        /// <summary>
        /// Situation code and text, taken from Situacao/SitCodigo and SitDescricao or from
        /// DocSitCodigo and DocSitDescricao.
        /// </summary>
        public virtual MigrateRetornoMensagem Situacao { get; set; }
        public virtual List<MigrateEvento> Eventos { get; set; }
    }

    /// <summary>
    /// Pairs a numeric code with its description. It is used both for the service message and for
    /// the document situation.
    /// </summary>
    public class MigrateRetornoMensagem
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }

    /// <summary>
    /// One EventosItem from the reply. The sequence and type are read as integers and default to 0
    /// when missing, while the other values stay raw strings.
    /// </summary>
    public class MigrateEvento
    {
        public int DocEvenSeq { get; set; }
        public int DocEveTp { get; set; }
        public string DocEveXML { get; set; }
        public string DocEveXMLLink { get; set; }
        public string cStat { get; set; }
        public string DocEveDescricao { get; set; }
        public string DocEveId { get; set; }
        public string DocEvePDF { get; set; }
        public string DocEvePDFLink { get; set; }
    }
}
