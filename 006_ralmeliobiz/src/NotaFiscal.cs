/*
 * Business layer for fiscal invoices: it hands storage and queries to a data object and talks to
 * the tax authority through the Migrate API helpers. Reads go through Get(id), which builds the
 * invoice with its items, each item's taxes and its payments; the key-based Get overloads, GetAll
 * and Count build filter entities and pass them to the data layer. Writes come in three ways: Save
 * runs Prepare, Validate, store and reload; PrepareIntegracao takes codes from another system;
 * PrepareNew builds an unsaved inbound invoice from an authorized XML. The Enviar methods generate
 * XML, send it, map the returned situation code onto the Sefaz status, save, refresh the linked
 * Saida or Entrada and reload the invoice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.biz.infra.api;
using ralmelio.entities;
using Entity = ralmelio.entities.Entity;
using Migrate = ralmelio.biz.infra.api.Migrate;


namespace ralmelio.biz
{
    /// <summary>
    /// Holds one data-layer object, shared with its ItemNotaFiscal helper, and does its invoice
    /// reads and writes through it. The helper must stay built over that same instance for the item
    /// and tax loads in Get to match the invoice query.
    /// </summary>
    public class NotaFiscal : Base
    {
        /// <summary>
        /// Data-layer object for this class, either passed in or created by the parameterless
        /// constructor; nothing assigns it after construction.
        /// </summary>
        private ralmelio.data.NotaFiscal _data;

        /// <summary>
        /// Reading returns the data object's value. Setting copies the same Guid down to the item
        /// and item-tax data objects, so all three nested data objects carry the invoice's value.
        /// </summary>
        public override Guid Credentials
        {
            get
            {
                return _data.Credentials;
            }
            set
            {
                _data.Credentials = value;
                _data.ItemNotaFiscal.Credentials = value;
                _data.ItemNotaFiscal.ImpostoItemNotaFiscal.Credentials = value;
            }
        }

        /// <summary>
        /// Builds the ItemNotaFiscal helper over the same data object that was passed in, so
        /// invoice, item and tax queries share one data instance.
        /// </summary>
        public NotaFiscal(ralmelio.data.NotaFiscal data)
        {
            _data = data;
            ItemNotaFiscal = new ItemNotaFiscal(data);
        }

        /// <summary>
        /// Creates a fresh data object and chains to the constructor above.
        /// </summary>
        public NotaFiscal()
            : this(new ralmelio.data.NotaFiscal())
        {

        }

        public ralmelio.entities.NotaFiscal Get(Guid id)
        {
            // When no invoice has this ID, null is returned with nothing else loaded; items, taxes
            // and payments are fetched only for a found invoice.
            var notaFiscal = _data.Get(id);

            if (notaFiscal != null)
            {
                // Items are found with a filter entity that carries only the invoice ID.
                notaFiscal.Itens = ItemNotaFiscal.GetAll(new entities.ItemNotaFiscal
                {
                    NotaFiscal = new entities.NotaFiscal { ID = notaFiscal.ID }
                });

                // One tax query per item, each filtered by that item's ID, so an invoice with 10
                // items makes 10 tax lookups here after the item query.
                foreach (var item in notaFiscal.Itens)
                    item.Impostos = ItemNotaFiscal.ImpostoItemNotaFiscal.GetAll(new entities.ImpostoItemNotaFiscal()
                    {
                        Item = new entities.ItemNotaFiscal { ID = item.ID }
                    });

                // Payments come straight from the data layer by invoice ID, not through the item
                // helper.
                notaFiscal.Pagamentos = _data.GetPagamentos(notaFiscal.ID);
            }

            return notaFiscal;
        }

        /// <summary>
        /// Looks up an invoice by its natural key: fiscal model, number, series code and the
        /// emitter branch's store code. All four go into one filter entity, and the first match of
        /// the unsorted GetAll is returned, or null when none matches. PrepareIntegracao uses this
        /// overload for its duplicate check.
        /// </summary>
        public entities.NotaFiscal Get(string numero, string serie, string filial, string modelo)
        {
            var filtro = new entities.NotaFiscal
            {
                NumeroModeloFiscal = modelo,
                Codigo = numero,
                Serie = new entities.SerieNF { Codigo = serie },
                Emitente = new entities.Empresa { Filial = new entities.Filial { CodigoLoja = filial } }
            };

            // Only the first row is kept; when the filter matches several invoices, which one
            // comes back depends on the order the data layer returns.
            var item = GetAll(null, filtro).FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Same lookup without the branch, so it can match an invoice of any emitter that has this
        /// model, number and series.
        /// </summary>
        public entities.NotaFiscal Get(string numero, string serie, string modelo)
        {
            var filtro = new entities.NotaFiscal
            {
                NumeroModeloFiscal = modelo,
                Codigo = numero,
                Serie = new entities.SerieNF { Codigo = serie }
            };

            var item = GetAll(null, filtro).FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Same lookup with the emitter narrowed by company ID. Only empresa.ID is read, so a null
        /// empresa throws here.
        /// </summary>
        public entities.NotaFiscal Get(string numero, string serie, entities.Empresa empresa, string modelo)
        {
            var filtro = new entities.NotaFiscal
            {
                NumeroModeloFiscal = modelo,
                Codigo = numero,
                Serie = new entities.SerieNF { Codigo = serie },
                Emitente = new entities.Empresa { ID = empresa.ID }
            };

            var item = GetAll(null, filtro).FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Shorthand for the core query with no filtroDe, filtroAte or filtroEm.
        /// </summary>
        public List<entities.NotaFiscal> GetAll(string chave, entities.NotaFiscal filtro)
        {
            var result = GetAll(chave, filtro, null, null, null);
            return result;
        }

        /// <summary>
        /// Paged variant: sortExpression, skip and take pass through, and the range and set filters
        /// are left null.
        /// </summary>
        public List<entities.NotaFiscal> GetAll(string chave, entities.NotaFiscal filtro, string sortExpression, int skip, int take)
        {
            var result = GetAll(chave, filtro, null, null, null, sortExpression, skip, take);
            return result;
        }

        /// <summary>
        /// Count counterpart of the two-argument GetAll, with the same null extra filters.
        /// </summary>
        public int Count(string chave, entities.NotaFiscal filtro)
        {
            var result = Count(chave, filtro, null, null, null);
            return result;
        }

        /// <summary>
        /// Core query: chave, the exact filter entity, the filtroDe and filtroAte entities and the
        /// filtroEm list all go unchanged to the data layer, which decides how each is applied.
        /// </summary>
        public List<entities.NotaFiscal> GetAll(string chave,
                                                entities.NotaFiscal filtro,
                                                entities.NotaFiscal filtroDe,
                                                entities.NotaFiscal filtroAte,
                                                List<entities.NotaFiscal> filtroEm)
        {
            var result = _data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        public List<entities.NotaFiscal> GetAll(string chave, entities.NotaFiscal filtro, entities.NotaFiscal filtroDe, entities.NotaFiscal filtroAte, List<entities.NotaFiscal> filtroEm, string sortExpression, int skip, int take)
        {
            var result = _data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Takes the same filter set as the core GetAll. A page count and the page it describes
        /// should be built from the same arguments.
        /// </summary>
        public int Count(string chave,
                         entities.NotaFiscal filtro,
                         entities.NotaFiscal filtroDe,
                         entities.NotaFiscal filtroAte,
                         List<entities.NotaFiscal> filtroEm)
        {
            var result = _data.Count(chave, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        /// <summary>
        /// Stored issue XML of the invoice, as Base64 text read by the data layer; the two methods
        /// below do the same for the cancellation and voiding XML.
        /// </summary>
        public string GetXmlContentBase64(Guid id)
        {
            var result = _data.GetXmlContentBase64(id);
            return result;
        }

        public string GetXmlContentBase64Cancelamento(Guid id)
        {
            var result = _data.GetXmlContentBase64Cancelamento(id);
            return result;
        }

        public string GetXmlContentBase64Inutilizacao(Guid id)
        {
            var result = _data.GetXmlContentBase64Inutilizacao(id);
            return result;
        }

        /// <summary>
        /// Takes the same filter set as GetAll, with chaves in place of chave, and returns what the
        /// data layer gives back: a dictionary from string names to raw bytes.
        /// </summary>
        public Dictionary<string, byte[]> DownloadAllXml(string chaves,
                                                         entities.NotaFiscal filtro,
                                                         entities.NotaFiscal filtroDe,
                                                         entities.NotaFiscal filtroAte,
                                                         List<entities.NotaFiscal> filtroEm)
        {
            var result = _data.DownloadAllXml(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        /// <summary>
        /// Checks and splits a 44-character access key. The last character is the informed check
        /// digit; it is recomputed from the first 43 and the key is rejected when the two differ.
        /// The method is static and does no data access.
        /// </summary>
        public static Dictionary<string, string> GetInfoChaveNFe(string chave)
        {
            // A null key throws a NullReferenceException on the Length read. Any other length,
            // such as 43 or 45, raises the business error.
            if (chave.Length != 44) throw new BusinessException("Tamanho da chave não contém 44 caracteres.");

            // Position 43 holds the informed digit; after this the loop sees only positions 0 to
            // 42.
            var dvinformado = chave.Substring(43, 1);
            chave = chave.Substring(0, 43);
            var soma = 0;
            var resto = -1;
            var dv = string.Empty;
            // Weights start at 2 for the rightmost of the 43 digits and rise by one up to 9, then
            // wrap to 2. The rightmost eight digits get 2 to 9, the next eight get 2 to 9 again,
            // and so on.
            var peso = 2;

            for (var i = chave.Length - 1; i != -1; i--)
            {
                // Each character is parsed on its own; a non-digit such as 'A' makes
                // Convert.ToInt32 throw a FormatException, not a business error.
                var digito = Convert.ToInt32(chave[i].ToString());
                soma += digito * peso;

                if (peso < 9) peso++;
                else peso = 2;
            }

            // Modulo-11 check. A weighted sum of 16 gives resto 5 and digit 11 - 5 = 6. Remainders
            // 0 and 1 would give 11 or 10, which are two characters, so they map to 0.
            resto = soma % 11;

            if (resto == 0 || resto == 1) dv = "0";
            else dv = (11 - resto).ToString();

            // The digits are compared as strings, so the informed character must be exactly the
            // computed decimal digit.
            if (dvinformado != dv) throw new BusinessException("Chave NFE inválida.");

            // Rebuilds the 44-character key from the 43-character body plus the computed digit,
            // which at this point equals the informed one.
            chave += dv;

            // Fixed-width slices that cover the key with no gaps: 2 + 4 + 14 + 2 + 3 + 9 + 9 + 1 =
            // 44 characters, at offsets 0, 2, 6, 20, 22, 25, 34 and 43. "Chave" holds the whole
            // key.
            var retorno = new Dictionary<string, string>
            {
                { "Chave",chave },
                { "CodigoIBGE", chave.Substring(0, 2) },
                { "AnoMes",chave.Substring(2, 4) },
                { "CNPJ",chave.Substring(6, 14) },
                { "ModeloFiscal",chave.Substring(20, 2) },
                { "Serie",chave.Substring(22, 3) },
                { "Numero",chave.Substring(25, 9) },
                { "ReservadoFisco",chave.Substring(34, 9) },
                { "DigitoVerificador",chave.Substring(43, 1) }
            };

            return retorno;
        }

        /// <summary>
        /// Fills defaults on the invoice in place and returns the same instance. A null invoice
        /// comes back as null, and Validate then rejects it.
        /// </summary>
        public entities.NotaFiscal Prepare(entities.NotaFiscal item)
        {
            if (item == null) return null;

            // A new invoice gets its ID here, so the data layer receives an ID on the first save.
            if (item.ID == Guid.Empty) item.ID = Guid.NewGuid();

            // Two steps. A missing series becomes a new series with code "0", and an existing
            // series with no code gets "0". After both lines Serie and its code are always set.
            if (item.Serie == null) item.Serie = new entities.SerieNF { Codigo = "0" };
            if (!(item.Serie?.Codigo).ToHasValue()) item.Serie.Codigo = "0";

            // The operation group is derived only when the group code is missing and a nature ID
            // is present. The nature is reloaded by ID and replaces the caller's entity. If that
            // lookup returns null, both nature and group end up null, and Validate then fails on
            // the nature check.
            if (!(item.GrupoFiscalOperacao?.Codigo).ToHasValue() && (item.NaturezaOperacao?.ID).ToHasValue())
            {
                item.NaturezaOperacao = new NaturezaOperacao().Get(item.NaturezaOperacao.ID);
                item.GrupoFiscalOperacao = item.NaturezaOperacao?.GrupoFiscalOperacao;
            }

            return item;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure throws; the invoice is never changed.
        /// Required: nature ID, group code, emitter ID, recipient ID, TipoMovimentacao and a fiscal
        /// model number.
        /// </summary>
        public void Validate(entities.NotaFiscal item)
        {
            if (item == null)
                throw new BusinessException("Não é possível validar a nota, porque ela não foi informada ou está vazia.");

            if (!(item.NaturezaOperacao?.ID).ToHasValue())
                throw new BusinessException("Não é possível validar a nota, porque a natureza de operação não pôde ser definida.");

            if (!(item.GrupoFiscalOperacao?.Codigo).ToHasValue())
                throw new BusinessException("Não é possível validar a nota, porque o grupo fiscal de operação não pôde ser definido.");

            if (!(item.Emitente?.ID).ToHasValue())
                throw new BusinessException("Não é possível validar a nota, porque o emitente para o CNPJ '" + item.Emitente?.CNPJ + "' não pôde ser identificado.");

            if (!(item.Destinatario?.ID).ToHasValue())
                throw new BusinessException("Não é possível validar a nota, porque o emitente para o CNPJ '" + item.Destinatario?.CNPJ + "' não pôde ser identificado.");

            if (item.TipoMovimentacao == null)
                throw new BusinessException("Não é possível validar a nota, porque o tipo de movimentação não foi definido.");

            // The model number is taken from the invoice when its own value is not null, even if
            // empty. Only when it is null does the series species' number stand in.
            if ((item.NumeroModeloFiscal ?? item.Serie?.Especie?.NumeroModeloFiscal).ToHasValue() == false)
                throw new BusinessException("Não é possível validar a nota, porque o número do modelo fiscal não pode ser identificado.");
        }

        /// <summary>
        /// Turns an authorized NF-e XML into an unsaved inbound invoice, or returns the stored
        /// invoice when its access key is already known. Tags are found by name anywhere in the
        /// document and the first match is taken, so only the first occurrence of each header
        /// section counts. The result has new IDs for the invoice and for each item.
        /// </summary>
        public entities.NotaFiscal PrepareNew(System.Xml.XmlDocument document)
        {
            // The protocol section is required first because it holds the access key used for the
            // duplicate check. XmlNodeList's indexer gives null when nothing matches, and that
            // null is what this check catches.
            var xmlInfProt = (System.Xml.XmlElement) document.GetElementsByTagName("infProt")[0];
            if (xmlInfProt == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'infProt' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            var chave = xmlInfProt.GetElementsByTagName("chNFe")[0]?.InnerText;

            // A key that already exists ends the import: the stored invoice is reloaded with
            // items, taxes and payments and returned, and none of the sections below are read. A
            // missing chNFe skips this check, and the import goes on with a null key.
            if (chave.ToHasValue())
            {
                var nota = GetAll(null, new entities.NotaFiscal { Sefaz = new entities.SefazNotaFiscal { Chave = chave } }).FirstOrDefault();

                if ((nota?.ID).ToHasValue())
                {
                    nota = Get(nota.ID);

                    return nota;
                }
            }

            // Each required section missing from the XML stops the import with a business error
            // naming the tag. They are checked in the order ide, emit, dest, transp, total.
            var xmlIde = (System.Xml.XmlElement) document.GetElementsByTagName("ide")[0];
            if (xmlIde == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'ide' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            var xmlEmit = (System.Xml.XmlElement) document.GetElementsByTagName("emit")[0];
            if (xmlEmit == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'emit' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            var xmlDest = (System.Xml.XmlElement) document.GetElementsByTagName("dest")[0];
            if (xmlDest == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'dest' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            var xmlTransp = (System.Xml.XmlElement) document.GetElementsByTagName("transp")[0];
            if (xmlTransp == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'transp' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            // The carrier and volume sections are optional (an invoice without freight has
            // neither); without them their values stay empty.
            var xmlTransporta = (System.Xml.XmlElement) document.GetElementsByTagName("transporta")[0];

            var xmlVol = (System.Xml.XmlElement) document.GetElementsByTagName("vol")[0];

            var xmlTotal = (System.Xml.XmlElement) document.GetElementsByTagName("total")[0];
            if (xmlTotal == null)
                throw new BusinessException("Não foi possível dentificar a sessão 'total' no Xml enviado. Verifique se é o arquivo correto e tente novamente.");

            // Header values are read as raw text. A missing tag yields null, not an error, and the
            // conversion helpers further down decide what that null turns into.
            var numero = xmlIde.GetElementsByTagName("nNF")[0]?.InnerText;
            var codigo = xmlIde.GetElementsByTagName("cNF")[0]?.InnerText;
            var modeloNF = xmlIde.GetElementsByTagName("mod")[0]?.InnerText;
            var tipoEmissao = xmlIde.GetElementsByTagName("tpEmis")[0]?.InnerText;
            var indicadorFinalidade = xmlIde.GetElementsByTagName("finNFe")[0]?.InnerText;
            var serie = xmlIde.GetElementsByTagName("serie")[0]?.InnerText;
            var emissao = xmlIde.GetElementsByTagName("dhEmi")[0]?.InnerText.ToDateTime();
            var naturezaOperacao = xmlIde.GetElementsByTagName("natOp")[0]?.InnerText;
            var indConsumidor = xmlIde.GetElementsByTagName("indFinal")[0]?.InnerText;
            var tipoImpressao = xmlIde.GetElementsByTagName("tpImp")[0]?.InnerText;
            var tipoAmbiente = xmlIde.GetElementsByTagName("tpAmb")[0]?.InnerText;
            var ufEmitente = xmlIde.GetElementsByTagName("cMunFg")[0]?.InnerText;
            // CNPJ is the first CNPJ tag inside emit, and likewise inside dest, so a dest section
            // with no CNPJ tag gives null here.
            var cnpjEmitente = xmlEmit.GetElementsByTagName("CNPJ")[0]?.InnerText;
            var regimeTributario = xmlEmit.GetElementsByTagName("CRT")[0]?.InnerText;
            var cnpjDestinatario = xmlDest.GetElementsByTagName("CNPJ")[0]?.InnerText;
            var protocolo = xmlInfProt.GetElementsByTagName("nProt")[0]?.InnerText;
            var dataAutorizacao = xmlInfProt.GetElementsByTagName("dhRecbto")[0]?.InnerText.ToDateTime();
            var modalidadeFrete = xmlTransp.GetElementsByTagName("modFrete")[0]?.InnerText;
            var cnpjTransportador = xmlTransporta?.GetElementsByTagName("CNPJ")[0]?.InnerText;
            var volumeQtd = xmlVol?.GetElementsByTagName("qVol")[0]?.InnerText;
            var volumeTipo = xmlVol?.GetElementsByTagName("esp")[0]?.InnerText;
            var volumeMarca = xmlVol?.GetElementsByTagName("marca")[0]?.InnerText;
            var pesoLiquido = xmlVol?.GetElementsByTagName("pesoL")[0]?.InnerText;
            var pesoBruto = xmlVol?.GetElementsByTagName("pesoB")[0]?.InnerText;
            var totalDesconto = xmlTotal.GetElementsByTagName("vDesc")[0]?.InnerText;
            var totalSeguro = xmlTotal.GetElementsByTagName("vSeg")[0]?.InnerText;
            var totalFrete = xmlTotal.GetElementsByTagName("vFrete")[0]?.InnerText;
            var totalItens = xmlTotal.GetElementsByTagName("vNF")[0]?.InnerText;
            // Helpers are created once per import: emp resolves companies, and imp and cod are
            // used for the taxes and barcodes in the item loop.
            var emp = new Empresa();
            var ctt = new Contato();
            var nat = new NaturezaOperacao();
            var natOperacao = new NaturezaOperacao();
            var ent = new Entrada();
            var imp = new Imposto();
            var cod = new CodigoBarra();
            // Companies are matched by CNPJ and the first hit is kept. The transporter lookup is
            // skipped when the XML gives no transporter CNPJ.
            var empEmitente = emp.GetAll("", new entities.Empresa { CNPJ = cnpjEmitente }).FirstOrDefault();
            var empDestinatario = emp.GetAll("", new entities.Empresa { CNPJ = cnpjDestinatario }).FirstOrDefault();
            var empTransportador = cnpjTransportador.ToHasValue() ? emp.GetAll("", new entities.Empresa { CNPJ = cnpjTransportador }).FirstOrDefault() : null;

            // An unknown company becomes a stub carrying only the CNPJ read from the XML; its ID,
            // code and name stay at their defaults.
            if (!(empEmitente?.CNPJ).ToHasValue())
                empEmitente = new entities.Empresa { CNPJ = cnpjEmitente };

            if (!(empDestinatario?.CNPJ).ToHasValue())
                empDestinatario = new entities.Empresa { CNPJ = cnpjDestinatario };

            // For the transporter this also covers an XML with no transporter at all, so
            // Transportadora below always holds a company, possibly with a null CNPJ.
            if (!(empTransportador?.CNPJ).ToHasValue())
                empTransportador = new entities.Empresa { CNPJ = cnpjTransportador };

            // The ID is given here so the items can name their invoice. The imported invoice is
            // always an inbound, authorized and printed invoice, and the whole source XML is kept
            // in Base64.
            var nfe = new entities.NotaFiscal
            {
                ID = Guid.NewGuid(),
                Codigo = numero,
                Nome = "Nota Fiscal",
                Descricao = "Nota importada do XML.",
                Ativo = true,

                Emitente = new entities.Empresa
                {
                    ID = empEmitente.ID,
                    Codigo = empEmitente.Codigo,
                    Nome = empEmitente.Nome,
                    CNPJ = empEmitente.CNPJ,
                },

                Destinatario = new entities.Empresa
                {
                    ID = empDestinatario.ID,
                    Codigo = empDestinatario.Codigo,
                    Nome = empDestinatario.Nome,
                    CNPJ = empDestinatario.CNPJ,
                },

                Transportadora = new entities.Transportadora
                {
                    Empresa = new entities.Empresa
                    {
                        ID = empTransportador.ID,
                        Codigo = empTransportador.Codigo,
                        Nome = empTransportador.Nome,
                        CNPJ = empTransportador.CNPJ
                    }
                },

                IndicaConsumidor = indConsumidor.ToBoolean(),
                CPF = null,
                Emissao = emissao,
                ValorTotal = totalItens.ToDecimal(),
                ValorDesconto = totalDesconto.ToDecimal(),
                ValorSeguro = totalSeguro.ToDecimal(),
                ValorFrete = totalFrete.ToDecimal(),
                ValorEncargo = 0,
                TipoMovimentacao = IndicadorTipoMovimentacao.Entrada,
                Quantidade = 0,
                ValorItens = 0,
                Serie = new entities.SerieNF
                {
                    Codigo = serie
                },
                Origem = NotaFiscalOrigem.Importada,
                Itens = new List<entities.ItemNotaFiscal>(),
                TipoFrete = (modalidadeFrete.ToInt32()).ToEnum(TipoFrete.SemFrete),
                Sefaz = new entities.SefazNotaFiscal
                {
                    Status = NotaFiscalSefazStatus.Autorizada,
                    IndicaArmazenadoNaNuvem = false,
                    Finalidade = (indicadorFinalidade.ToInt32()).ToEnum(NotaFiscalSefazFinalidade.Normal),
                    DataAutorizacao = dataAutorizacao,
                    Chave = chave,
                    ProtocoloAutorizacao = protocolo,
                    XMLBase64 = document.OuterXml.ToBase64(),
                },
                IndicaImpressa = true,
                IndicaCancelada = false,
                IndicaPreNota = false,
                IndicaRestrito = false,
                Volume = new entities.VolumeNotaFiscal
                {
                    Quantidade = volumeQtd.ToInt32(),
                    Marca = volumeMarca,
                    Tipo = volumeTipo
                },
                Peso = new entities.PesoNotaFiscal
                {
                    Bruto = pesoBruto.ToDouble(),
                    Liquido = pesoLiquido.ToDouble()
                },
                NumeroModeloFiscal = modeloNF,
                GrupoFiscalOperacao = new entities.GrupoFiscalOperacao
                {
                    ID = ("5E7681ED-3F2F-4C0E-B66A-0094B2547DC1").ToGuid()
                }
            };

            // Tax records are looked up once, by codes "1", "2", "5" and "6", and reused for every
            // item. They are applied to the ICMS, IPI, PIS and COFINS lines in that order, and
            // their incidence and aggregation flags are copied onto each tax line.
            var fac0 = imp.GetAll(null, new entities.Imposto { Codigo = "1" }, new entities.FaixaPercentuais()).FirstOrDefault();
            var fac1 = imp.GetAll(null, new entities.Imposto { Codigo = "2" }, new entities.FaixaPercentuais()).FirstOrDefault();
            var fac2 = imp.GetAll(null, new entities.Imposto { Codigo = "5" }, new entities.FaixaPercentuais()).FirstOrDefault();
            var fac3 = imp.GetAll(null, new entities.Imposto { Codigo = "6" }, new entities.FaixaPercentuais()).FirstOrDefault();

            // Items are the det elements of the whole document, numbered 1, 2, 3 in document order
            // through sequencia.
            var xmlDets = document.GetElementsByTagName("det");
            var sequencia = 0;

            foreach (System.Xml.XmlElement xmlDet in xmlDets)
            {
                sequencia++;

                // Each item gets its own new ID and points back to the invoice by the ID created
                // above; its tax lines refer to this same item ID.
                var item = new entities.ItemNotaFiscal
                {
                    ID = Guid.NewGuid(),
                    NotaFiscal = new entities.NotaFiscal { ID = nfe.ID },
                    Sequencia = sequencia
                };

                // Item fields are searched only within this det; a missing tag gives null.
                var codigoProdutoNf = xmlDet.GetElementsByTagName("cProd")[0]?.InnerText;
                var ean = xmlDet.GetElementsByTagName("cEAN")[0]?.InnerText;
                var nomeProduto = xmlDet.GetElementsByTagName("xProd")[0]?.InnerText;
                var ncmProduto = xmlDet.GetElementsByTagName("NCM")[0]?.InnerText;
                var cestProduto = xmlDet.GetElementsByTagName("CEST")[0]?.InnerText;
                var cfopProduto = xmlDet.GetElementsByTagName("CFOP")[0]?.InnerText;
                var uComProduto = xmlDet.GetElementsByTagName("uCom")[0]?.InnerText;
                // Dots are turned into commas before conversion, so the parse expects a comma as
                // the decimal separator. Quantity keeps its fraction: "2.5000" is 2.5.
                var qCom = (xmlDet.GetElementsByTagName("qCom")[0]?.InnerText?.Replace(".", ",")).ToDouble();
                var vUnCom = (xmlDet.GetElementsByTagName("vUnCom")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                var vProd = (xmlDet.GetElementsByTagName("vProd")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                var eanTrib = xmlDet.GetElementsByTagName("cEANTrib")[0]?.InnerText;
                var uTrib = xmlDet.GetElementsByTagName("uTrib")[0]?.InnerText;
                var qTrib = xmlDet.GetElementsByTagName("qTrib")[0]?.InnerText;
                var vUnTrib = (xmlDet.GetElementsByTagName("vUnTrib")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                // The product is resolved through the barcode helper using the cEAN value. When it
                // finds a product, that product's code and name replace the XML's; otherwise the
                // XML's cProd and xProd stand.
                var codeBar = cod.Get(ean);

                item.Codigo = codeBar?.SKU?.Produto?.Codigo ?? codigoProdutoNf;
                item.Nome = codeBar?.SKU?.Produto?.Nome ?? nomeProduto;
                // Variant and position entities are always created, with null code and name when
                // no product was found by barcode.
                item.Variante = new entities.Variante { Codigo = codeBar?.SKU?.Variante?.Codigo, Nome = codeBar?.SKU?.Variante?.Nome };
                item.Posicao = new entities.Posicao { Codigo = codeBar?.SKU?.Posicao?.Codigo, Nome = codeBar?.SKU?.Posicao?.Nome };
                // GTIN keeps the XML's cEAN, and Referencia always keeps the XML's cProd, even
                // when Codigo was replaced by the registered product's code.
                item.GTIN = ean;
                item.Referencia = codigoProdutoNf;
                item.ValorTotal = vProd;
                // No per-item discount is carried: net price equals unit price and
                // DescontoUnitario is 0. Example: qCom "2.5000" at vUnCom "4.00" gives Quantidade
                // 2.5 and both prices 4.00. ValorTotal is vProd as written in the XML, not
                // quantity times price.
                item.DescontoUnitario = 0;
                item.Quantidade = qCom;
                item.PrecoUnitario = vUnCom;
                item.PrecoLiquido = vUnCom;
                item.CFOP = cfopProduto;
                // CEST goes into the substitution entity's code and the product name into the
                // fiscal description. The unit carries only its name from uCom.
                item.Fisco = new entities.ProdutoFisco { NCM = new entities.NCM { Codigo = ncmProduto }, SubstituicaoTributaria = new entities.SubstituicaoTributaria { Codigo = cestProduto }, Descricao = nomeProduto };
                item.Unidade = new entities.Unidade { Nome = uComProduto };
                item.Notas = string.Empty;
                // IBPT rates and value start at zero, and nothing in this import fills them.
                item.IBPT = new entities.ItemNotaFiscalIBPT { AliquotaEstadual = 0, AliquotaMunicipal = 0, AliquotaNacional = 0, Valor = 0 };
                item.Impostos = new List<entities.ImpostoItemNotaFiscal>();

                // Taxes are read from the first imposto element under this det.
                var xmlImposto = (System.Xml.XmlElement) xmlDet.GetElementsByTagName("imposto")[0];

                // Every element with a matching tag adds one tax line, so one item can carry
                // several lines per tax. Item is linked by the item's ID and product code.
                foreach (System.Xml.XmlElement impICMS in xmlImposto.GetElementsByTagName("ICMS"))
                {
                    // CST is the first CST tag anywhere under the ICMS element, whichever nested
                    // group holds it. Rates go through ToFloat and amounts through ToDecimal,
                    // after the same dot-to-comma swap used for the item values.
                    var cstICMS = impICMS.GetElementsByTagName("CST")[0]?.InnerText;
                    var baseICMS = (impICMS.GetElementsByTagName("vBC")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                    var aliqICMS = (impICMS.GetElementsByTagName("pICMS")[0]?.InnerText?.Replace(".", ",")).ToFloat();
                    var valorICMS = (impICMS.GetElementsByTagName("vICMS")[0]?.InnerText?.Replace(".", ",")).ToDecimal();

                    item.Impostos.Add(new entities.ImpostoItemNotaFiscal
                    {
                        Imposto = fac0,
                        SituacaoTributaria = new entities.SituacaoTributaria { Codigo = cstICMS },
                        Incidencia = fac0.Incidencia,
                        Aliquota = aliqICMS,
                        Valor = valorICMS,
                        BaseCalculo = baseICMS,
                        Item = new entities.ItemNotaFiscal { ID = item.ID, Codigo = item.Codigo },
                        AgregarAposDescontos = fac0.AgregarAposDescontos,
                        AgregarAposEncargos = fac0.AgregarAposEncargos,
                    });
                }

                // IPI lines follow the ICMS pattern, using fac1 and the pIPI and vIPI tags.
                foreach (System.Xml.XmlElement impIPI in xmlImposto.GetElementsByTagName("IPI"))
                {
                    var cstIPI = impIPI.GetElementsByTagName("CST")[0]?.InnerText;
                    var baseIPI = (impIPI.GetElementsByTagName("vBC")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                    var aliqIPI = (impIPI.GetElementsByTagName("pIPI")[0]?.InnerText?.Replace(".", ",")).ToFloat();
                    var valorIPI = (impIPI.GetElementsByTagName("vIPI")[0]?.InnerText?.Replace(".", ",")).ToDecimal();

                    item.Impostos.Add(new entities.ImpostoItemNotaFiscal
                    {
                        Imposto = fac1,
                        SituacaoTributaria = new entities.SituacaoTributaria { Codigo = cstIPI },
                        Incidencia = fac1.Incidencia,
                        Aliquota = aliqIPI,
                        Valor = valorIPI,
                        BaseCalculo = baseIPI,
                        Item = new entities.ItemNotaFiscal { ID = item.ID, Codigo = item.Codigo },
                        AgregarAposDescontos = fac1.AgregarAposDescontos,
                        AgregarAposEncargos = fac1.AgregarAposEncargos,
                    });
                }

                // PIS lines follow the same pattern with fac2 and the pPIS and vPIS tags.
                foreach (System.Xml.XmlElement impPIS in xmlImposto.GetElementsByTagName("PIS"))
                {
                    var cstPIS = impPIS.GetElementsByTagName("CST")[0]?.InnerText;
                    var basePIS = (impPIS.GetElementsByTagName("vBC")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                    var aliqPIS = (impPIS.GetElementsByTagName("pPIS")[0]?.InnerText?.Replace(".", ",")).ToFloat();
                    var valorPIS = (impPIS.GetElementsByTagName("vPIS")[0]?.InnerText?.Replace(".", ",")).ToDecimal();

                    item.Impostos.Add(new entities.ImpostoItemNotaFiscal
                    {
                        Imposto = fac2,
                        SituacaoTributaria = new entities.SituacaoTributaria { Codigo = cstPIS },
                        Incidencia = fac2.Incidencia,
                        Aliquota = aliqPIS,
                        Valor = valorPIS,
                        BaseCalculo = basePIS,
                        Item = new entities.ItemNotaFiscal { ID = item.ID, Codigo = item.Codigo },
                        AgregarAposDescontos = fac2.AgregarAposDescontos,
                        AgregarAposEncargos = fac2.AgregarAposEncargos,
                    });
                }

                // COFINS lines follow the same pattern with fac3 and the pCOFINS and vCOFINS tags.
                foreach (System.Xml.XmlElement impCOFINS in xmlImposto.GetElementsByTagName("COFINS"))
                {
                    var cstCOFINS = impCOFINS.GetElementsByTagName("CST")[0]?.InnerText;
                    var baseCOFINS = (impCOFINS.GetElementsByTagName("vBC")[0]?.InnerText?.Replace(".", ",")).ToDecimal();
                    var aliqCOFINS = (impCOFINS.GetElementsByTagName("pCOFINS")[0]?.InnerText?.Replace(".", ",")).ToFloat();
                    var valorCOFINS = (impCOFINS.GetElementsByTagName("vCOFINS")[0]?.InnerText?.Replace(".", ",")).ToDecimal();

                    item.Impostos.Add(new entities.ImpostoItemNotaFiscal
                    {
                        Imposto = fac3,
                        SituacaoTributaria = new entities.SituacaoTributaria { Codigo = cstCOFINS },
                        Incidencia = fac3.Incidencia,
                        Aliquota = aliqCOFINS,
                        Valor = valorCOFINS,
                        BaseCalculo = baseCOFINS,
                        Item = new entities.ItemNotaFiscal { ID = item.ID, Codigo = item.Codigo },
                        AgregarAposDescontos = fac3.AgregarAposDescontos,
                        AgregarAposEncargos = fac3.AgregarAposEncargos,
                    });
                }

                // An item is added only after all its tax lines, so nfe.Itens never holds an item
                // with a partial tax list.
                nfe.Itens.Add(item);
            }

            // Quantity and the items' value are summed from the items. The total stays vNF read
            // from the XML, net of discount and with freight and insurance; the items' sum stands
            // only where the XML has no vNF.
            nfe.ValorTotal = totalItens.ToDecimal(nfe.Itens.Sum(a => a.ValorTotal) ?? 0);
            // Worked example: items with qCom 2.5 and 1 and vProd 10.00 and 4.50 give Quantidade
            // 3.5 as a float and ValorItens 14.50.
            nfe.Quantidade = (float)nfe.Itens.Sum(a => a.Quantidade);
            nfe.ValorItens = nfe.Itens.Sum(a => a.ValorTotal);


            // The invoice is returned without being stored; the caller decides whether to pass it
            // to Save.
            return nfe;
        }

        /// <summary>
        /// Storage path for a full invoice: defaults, then checks that throw on the first missing
        /// piece, then the data-layer save, then a reload by ID. A null invoice passes Prepare as
        /// null and is rejected by Validate.
        /// </summary>
        public entities.NotaFiscal Save(entities.NotaFiscal item)
        {
            // Prepare runs before validation, so an invoice missing its group takes it from the
            // nature.
            item = Prepare(item);
            Validate(item);
            item = _data.Save(item);
            // The object from the data layer is replaced by a fresh Get, so the caller receives
            // the stored state together with items, taxes and payments.
            item = Get(item.ID);

            return item;
        }

        /// <summary>
        /// Translates external codes into IDs on the invoice in place and checks the natural key
        /// for a clash; it does not save. Each reference with a non-blank code gets its ID from the
        /// lookup for the named entity, replacing any ID already there. A blank code leaves the ID
        /// untouched.
        /// </summary>
        public entities.NotaFiscal PrepareIntegracao(entities.NotaFiscal item)
        {
            if (!string.IsNullOrWhiteSpace(item.Emitente?.Codigo)) item.Emitente.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Emitente.Codigo, "BusinessPartner");
            if (!string.IsNullOrWhiteSpace(item.Serie?.Codigo)) item.Serie.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Serie.Codigo, "InvoiceSerie");
            if (!string.IsNullOrWhiteSpace(item.Consumidor?.Codigo)) item.Consumidor.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Consumidor.Codigo, "Contact");
            if (!string.IsNullOrWhiteSpace(item.Destinatario?.Codigo)) item.Destinatario.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Destinatario.Codigo, "BusinessPartner");
            if (!string.IsNullOrWhiteSpace(item.NaturezaOperacao?.Codigo)) item.NaturezaOperacao.ID = ralmelio.data.infra.Utils.GetIdByCode(item.NaturezaOperacao.Codigo, "TaxOperation");
            // The pre-note flag follows the invoice code, ignoring case: "PN#00000000", the code
            // written on a 539 response, gives true, and "12345" gives false. A null Codigo throws
            // here.
            item.IndicaPreNota = item.Codigo.ToLower().Contains("pn");

            // Tax IDs on every item's tax lines are resolved by code the same way, but with
            // GetEntityIdByCode instead of GetIdByCode.
            foreach (var item1 in item.Itens)
            {
                foreach (var item2 in item1.Impostos)
                {
                    if (!string.IsNullOrWhiteSpace(item2.Imposto?.Codigo)) item2.Imposto.ID = ralmelio.data.infra.Utils.GetEntityIdByCode(item2.Imposto.Codigo, "Tax");
                }

            }


            // Duplicate check by code, series code, emitter store code and model. Finding the same
            // invoice again (equal ID) passes, no match passes, and a different ID throws.
            var nf = Get(item.Codigo, item.Serie?.Codigo, item.Emitente?.Filial?.CodigoLoja, item.NumeroModeloFiscal);

            if (nf != null)
                if (nf.ID != item.ID)
                    throw new BusinessException($@"Atenção, já existe uma nota com Emitente de 
                                    codigo {item.Emitente?.Filial?.CodigoLoja},série {item.Serie?.Codigo}, modelo fiscal {item.NumeroModeloFiscal} , 
                                    codigo nota {item.Codigo}, mas com o ID diferente do ID  {item.ID} .");

            return item;
        }

        /// <summary>
        /// Stores the invoice as given, with no Prepare, no Validate and no reload, so the result
        /// is whatever the data layer returns. PrepareIntegracao, if called first, is what fills
        /// IDs and checks the key.
        /// </summary>
        public entities.NotaFiscal SaveByAlternateKey(entities.NotaFiscal item)
        {

            item = _data.Save(item);

            return item;
        }

        /// <summary>
        /// Only the data layer's Delete is called; nothing in this class touches items, taxes or
        /// linked Saida or Entrada records.
        /// </summary>
        public void Delete(Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Item helper built in the constructor over the same data object; Get uses it, and its
        /// ImpostoItemNotaFiscal, to load items and taxes. Replacing it through the setter changes
        /// where those loads go.
        /// </summary>
        public ItemNotaFiscal ItemNotaFiscal { get; set; }

        /// <summary>
        /// Asks the data layer for the next outgoing invoice number, after checking that the
        /// emitter and the series carry IDs. These checks throw DataAccessLayerException, not
        /// BusinessException.
        /// </summary>
        public string GetNumeroNotaFiscalSaida(entities.NotaFiscal item)
        {
            if (!(item?.Emitente?.ID).ToHasValue())
                throw new DataAccessLayerException("E empresa emitente não foi informada.");

            if (!(item?.Serie?.ID).ToHasValue())
                throw new DataAccessLayerException("E série cadastrada não foi informada.");

            var result = _data.GetNumeroNotaFiscalSaida(item);

            return result;
        }

        /// <summary>
        /// Sends the issue XML and records the outcome. The XML is generated from the invoice as
        /// passed in. Its Base64 copy is stored and saved before sending only when none is stored
        /// yet, so the first generated XML is kept even if the send fails. Any message code other
        /// than 100 throws with both codes, and nothing more is saved.
        /// </summary>
        public entities.NotaFiscal EnviarEmissaoSefaz(entities.NotaFiscal item)
        {
            var xml = ralmelio.biz.infra.api.Migrate.GerarXmlEmissao(item);

            if (!item.Sefaz.XMLBase64.ToHasValue())
            {
                item.Sefaz.XMLBase64 = xml.ToBase64();
                _data.Save(item);
            }

            // Client key and environment type come from Emitente.Filial.Migrate, so the invoice
            // must carry its emitter branch with that configuration loaded.
            var retorno = ralmelio.biz.infra.api.Migrate.EnviarSefaz(xml,
                                                                        item.Emitente.Filial.Migrate.ChaveCliente,
                                                                        item.Emitente.Filial.Migrate.TipoAmbiente,
                                                                        ralmelio.biz.infra.api.Migrate.UriXsdEmissao);
            // Situation codes are mapped in this order: the contingency set wins over the
            // rejection set, and after that codes up to 200 count as authorized. A code above 200
            // that is in neither set leaves the status as it was.
            if (retorno.Mensagem.Codigo == 100)
            {
                if (Migrate.MotivosContingencia.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.EmContingencia;
                }
                else if (Migrate.MotivosRejeicao.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    // Situation 539 is the one rejection that turns the invoice into a validated
                    // pre-note with the fixed code "PN#00000000". ReenviarEmissaoSefaz and
                    // PrepareIntegracao both look for that prefix.
                    if (retorno.Documento.Situacao.Codigo == 539)
                    {
                        item.Sefaz.Status = NotaFiscalSefazStatus.Validada;
                        item.IndicaPreNota = true;
                        item.Codigo = "PN#00000000";
                    }
                    else
                    {
                        item.Sefaz.Status = NotaFiscalSefazStatus.Rejeitada;
                    }
                }
                else if (retorno.Documento.Situacao.Codigo <= 200)
                {
                    // On authorization the returned key, protocol, time, XML and PDF replace what
                    // was stored, including the XML saved before sending.
                    item.Sefaz.Status = NotaFiscalSefazStatus.Autorizada;
                    item.Sefaz.Chave = retorno.Documento.Chave;
                    item.Sefaz.ProtocoloAutorizacao = retorno.Documento.Protocolo;
                    item.Sefaz.DataAutorizacao = retorno.Documento.DataHoraAutorizacao.ToDateTime();
                    item.Sefaz.XMLBase64 = retorno.Documento.XmlBase64;
                    item.Sefaz.PDF.Base64 = retorno.Documento.PDFBase64;
                }

                // A log line is appended on every accepted response whatever the status: a new
                // line with day/month/year hour:minute, the step name, and the situation code and
                // description.
                item.Notas += $"\r\n{DateTime.Now:dd/MM/yyyy HH:mm}| Emissão| {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao} ";

                // The status is saved before SavePDF, which runs only for an authorized invoice.
                _data.Save(item);

                if (item.Sefaz.Status == NotaFiscalSefazStatus.Autorizada)
                    _data.SavePDF(item);

                // Refreshes the linked movement: the first Saida found for this invoice or, if
                // there is none, the first Entrada; with neither, nothing is updated. The other
                // Sefaz methods end with the same block.
                var s = new Saida();
                var saida = s.GetAll(null, new entities.Saida { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                if ((saida?.NotaFiscal?.ID).ToHasValue())
                    s.UpdateStatus(saida.ID);
                else
                {
                    var e = new Entrada();
                    var entrada = e.GetAll(null, new entities.Entrada { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                    if ((entrada?.NotaFiscal?.ID).ToHasValue())
                        e.UpdateStatus(entrada.ID);
                }

                // Reload so the caller sees the stored state with items, taxes and payments.
                item = Get(item.ID);
            }
            else
                throw new BusinessException($"Retorno: {retorno.Mensagem.Codigo}-{retorno.Mensagem.Descricao}, Situação: {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao}");


            return item;
        }

        /// <summary>
        /// Resends an invoice after the data layer resets it. ReenviarNota runs first. Then an
        /// invoice whose code contains "PN" (case-sensitive, unlike PrepareIntegracao's check) is
        /// converted by the data layer. Only then is the invoice reloaded, so the regenerated XML
        /// reflects both steps.
        /// </summary>
        public entities.NotaFiscal ReenviarEmissaoSefaz(entities.NotaFiscal item)
        {
            _data.ReenviarNota(item);

            if (item.Codigo.Contains("PN"))
            {
                _data.ConvertNotaFiscalEmissaoNFCe(item.ID);
            }

            // The caller's object is dropped; from here on the reloaded invoice is used, including
            // its stored XMLBase64.
            item = Get(item.ID);

            var xml = ralmelio.biz.infra.api.Migrate.GerarXmlEmissao(item);

            if (!item.Sefaz.XMLBase64.ToHasValue())
            {
                item.Sefaz.XMLBase64 = xml.ToBase64();
                _data.Save(item);
            }

            var retorno = ralmelio.biz.infra.api.Migrate.EnviarSefaz(xml,
                                                                        item.Emitente.Filial.Migrate.ChaveCliente,
                                                                        item.Emitente.Filial.Migrate.TipoAmbiente,
                                                                        ralmelio.biz.infra.api.Migrate.UriXsdEmissao);
            // Same mapping as in EnviarEmissaoSefaz with one difference: a situation above 200
            // that is in neither set is marked Rejeitada instead of keeping the previous status.
            if (retorno.Mensagem.Codigo == 100)
            {
                if (Migrate.MotivosContingencia.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.EmContingencia;
                }
                else if (Migrate.MotivosRejeicao.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    if (retorno.Documento.Situacao.Codigo == 539)
                    {
                        item.Sefaz.Status = NotaFiscalSefazStatus.Validada;
                        item.IndicaPreNota = true;
                        item.Codigo = "PN#00000000";
                    }
                    else
                    {
                        item.Sefaz.Status = NotaFiscalSefazStatus.Rejeitada;
                    }
                }
                else if (retorno.Documento.Situacao.Codigo <= 200)
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.Autorizada;
                    item.Sefaz.Chave = retorno.Documento.Chave;
                    item.Sefaz.ProtocoloAutorizacao = retorno.Documento.Protocolo;
                    item.Sefaz.DataAutorizacao = retorno.Documento.DataHoraAutorizacao.ToDateTime();
                    item.Sefaz.XMLBase64 = retorno.Documento.XmlBase64;
                    item.Sefaz.PDF.Base64 = retorno.Documento.PDFBase64;
                }
                else item.Sefaz.Status = NotaFiscalSefazStatus.Rejeitada;

                item.Notas += $"\r\n{DateTime.Now:dd/MM/yyyy HH:mm}| Emissão| {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao} ";

                _data.Save(item);

                if (item.Sefaz.Status == NotaFiscalSefazStatus.Autorizada)
                    _data.SavePDF(item);

                var s = new Saida();
                var saida = s.GetAll(null, new entities.Saida { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                if ((saida?.NotaFiscal?.ID).ToHasValue())
                    s.UpdateStatus(saida.ID);
                else
                {
                    var e = new Entrada();
                    var entrada = e.GetAll(null, new entities.Entrada { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                    if ((entrada?.NotaFiscal?.ID).ToHasValue())
                        e.UpdateStatus(entrada.ID);
                }

                item = Get(item.ID);
            }
            else
                throw new BusinessException($"Retorno: {retorno.Mensagem.Codigo}-{retorno.Mensagem.Descricao}, Situação: {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao}");

            return item;
        }

        /// <summary>
        /// Cancels an invoice through Sefaz. A reason is required and must be at least 15
        /// characters; a 14-character reason throws before any XML is built.
        /// </summary>
        public entities.NotaFiscal EnviarCancelamentoSefaz(entities.NotaFiscal item)
        {
            if (!(item.Sefaz?.Cancelamento?.Motivo).ToHasValue()) throw new BusinessException("O motivo do cancelamento deve ser informado.");
            if (item.Sefaz.Cancelamento.Motivo.Length < 15) throw new BusinessException("Segundo a Sefaz, o motivo do cancelamento deve ter no mínimo 15 caracteres.");

            var xml = ralmelio.biz.infra.api.Migrate.GerarXmlCancelamento(item);

            // As with issue, the cancellation XML is stored and saved only the first time.
            if (!item.Sefaz.Cancelamento.XMLBase64.ToHasValue())
            {
                item.Sefaz.Cancelamento.XMLBase64 = xml.ToBase64();
                _data.Save(item);
            }

            var retorno = ralmelio.biz.infra.api.Migrate.EnviarSefaz(xml,
                                                                        item.Emitente.Filial.Migrate.ChaveCliente,
                                                                        item.Emitente.Filial.Migrate.TipoAmbiente,
                                                                        ralmelio.biz.infra.api.Migrate.UriXsdCancelamento);

            // Here the log line is written before the status branch. A response other than 100
            // throws a plain Exception rather than a BusinessException.
            if (retorno.Mensagem.Codigo == 100)
            {
                item.Notas += $"\r\n{DateTime.Now:dd/MM/yyyy HH:mm}| Cancelamento| {retorno.Documento.Situacao.Codigo} - {retorno.Documento.Situacao.Descricao} ";

                // A contingency answer marks the invoice as waiting for cancellation and queries
                // Sefaz at once. The query saves, refreshes the movement and reloads, and this
                // method then saves and refreshes again using that reloaded invoice.
                if (Migrate.MotivosContingencia.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.AguardandoCancelamento;
                    item = this.EnviarConsultaSefaz(item);
                }
                else if (Migrate.MotivosRejeicao.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    //foi rejeitado pela sefaz
                }
                else if (retorno.Documento.Situacao.Codigo <= 200)
                {
                    item.IndicaCancelada = true;
                    item.Sefaz.Status = NotaFiscalSefazStatus.Cancelada;
                    item.Sefaz.Cancelamento.Chave = retorno.Documento.Chave;
                    item.Sefaz.Cancelamento.Protocolo = retorno.Documento.Protocolo;
                    item.Sefaz.Cancelamento.XMLBase64 = retorno.Documento.XmlBase64;
                    item.Sefaz.Cancelamento.DataAutorizacao = retorno.Documento.DataHoraAutorizacao.ToDateTime();
                    item.DataCancelamento = DateTime.Now;

                }

                _data.Save(item);

                var s = new Saida();
                var saida = s.GetAll(null, new entities.Saida { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                if ((saida?.NotaFiscal?.ID).ToHasValue())
                    s.UpdateStatus(saida.ID);
                else
                {
                    var e = new Entrada();
                    var entrada = e.GetAll(null, new entities.Entrada { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                    if ((entrada?.NotaFiscal?.ID).ToHasValue())
                        e.UpdateStatus(entrada.ID);
                }

                item = Get(item.ID);
            }
            else
                throw new Exception($"Retorno: {retorno.Mensagem.Codigo}-{retorno.Mensagem.Descricao}, Situação: {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao}");

            return item;
        }

        /// <summary>
        /// Voids an invoice through Sefaz, with the same rule of a reason of at least 15
        /// characters. A response other than 100 returns the caller's object without throwing; only
        /// the XML saved before sending is stored.
        /// </summary>
        public entities.NotaFiscal EnviarInutilizacaoSefaz(entities.NotaFiscal item)
        {
            if (!(item.Sefaz?.Inutilizacao?.Motivo).ToHasValue()) throw new BusinessException("O motivo da inutilização deve ser informado.");
            if (item.Sefaz.Inutilizacao.Motivo.Length < 15) throw new BusinessException("Segundo a Sefaz, o motivo da inutilização deve ter no mínimo 15 caracteres.");

            var xml = ralmelio.biz.infra.api.Migrate.GerarXmlInutilizacao(item);

            if (!item.Sefaz.Inutilizacao.XMLBase64.ToHasValue())
            {
                item.Sefaz.Inutilizacao.XMLBase64 = xml.ToBase64();
                _data.Save(item);
            }

            var retorno = ralmelio.biz.infra.api.Migrate.EnviarSefaz(xml,
                                                                        item.Emitente.Filial.Migrate.ChaveCliente,
                                                                        item.Emitente.Filial.Migrate.TipoAmbiente,
                                                                        ralmelio.biz.infra.api.Migrate.UriXsdInutilizacao);

            if (retorno.Mensagem.Codigo == 100)
            {
                item.Notas += $"\r\n{DateTime.Now:dd/MM/yyyy HH:mm}| Inutilização| {retorno.Documento.Situacao.Codigo} - {retorno.Documento.Situacao.Descricao} ";

                // Contingency sets the waiting status and queries at once, as in cancellation. A
                // rejection changes only the log. Codes up to 200 mark the invoice voided and
                // store protocol, XML and date.
                if (Migrate.MotivosContingencia.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.AguardandoInutilizacao;
                    item = this.EnviarConsultaSefaz(item);
                }
                else if (Migrate.MotivosRejeicao.ContainsKey(retorno.Documento.Situacao.Codigo))
                {
                }
                else if (retorno.Documento.Situacao.Codigo <= 200)
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.Inutilizada;
                    item.Sefaz.Inutilizacao.Protocolo = retorno.Documento.Protocolo;
                    item.Sefaz.Inutilizacao.XMLBase64 = retorno.Documento.XmlBase64;
                    item.Sefaz.Inutilizacao.Data = retorno.Documento.DataHoraAutorizacao.ToDateTime();
                }

                _data.Save(item);

                var s = new Saida();
                var saida = s.GetAll(null, new entities.Saida { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                if ((saida?.NotaFiscal?.ID).ToHasValue())
                    s.UpdateStatus(saida.ID);
                else
                {
                    var e = new Entrada();
                    var entrada = e.GetAll(null, new entities.Entrada { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                    if ((entrada?.NotaFiscal?.ID).ToHasValue())
                        e.UpdateStatus(entrada.ID);
                }

                item = Get(item.ID);
            }

            return item;
        }

        /// <summary>
        /// Queries the invoice's state at Sefaz and applies two outcomes: situation 101 marks it
        /// cancelled and 102 marks it voided. Any other accepted code only adds the log line. The
        /// schema URI passed here is null, unlike the other sends.
        /// </summary>
        public entities.NotaFiscal EnviarConsultaSefaz(entities.NotaFiscal item)
        {
            var xml = ralmelio.biz.infra.api.Migrate.GerarXmlConsulta(item);

            var retorno = ralmelio.biz.infra.api.Migrate.EnviarSefaz(xml,
                                                                        item.Emitente.Filial.Migrate.ChaveCliente,
                                                                        item.Emitente.Filial.Migrate.TipoAmbiente,
                                                                        null);

            if (retorno.Mensagem.Codigo == 100)
            {
                item.Notas += $"\r\n{DateTime.Now:dd/MM/yyyy HH:mm}| Consulta| {retorno.Documento.Situacao.Codigo} - {retorno.Documento.Situacao.Descricao} ";

                if (retorno.Documento.Situacao.Codigo == 101)
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.Cancelada;
                    // For a cancellation, the details come from the first event of type 110111 in
                    // the response, if that event carries XML. Without it, only the status
                    // changes.
                    var eventoCancelamento = retorno.Documento.Eventos.FirstOrDefault(a => a.DocEveTp == 110111);

                    if (eventoCancelamento != null)
                    {
                        if (eventoCancelamento.DocEveXML.ToHasValue())
                        {
                            // The event XML arrives Base64-encoded. It is decoded and parsed, and
                            // its root namespace is registered under the prefix b2u, because an
                            // XPath without a prefix would not match namespaced elements.
                            var nfe = System.Xml.Linq.XDocument.Parse(eventoCancelamento.DocEveXML.FromBase64());
                            var xmlNsManager = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
                            xmlNsManager.AddNamespace("b2u", nfe.Root.Name.NamespaceName);

                            item.Sefaz.Cancelamento.XMLBase64 = eventoCancelamento.DocEveXML;
                            // Each field takes the first matching element anywhere in the event; a
                            // missing element becomes null instead of throwing.
                            item.Sefaz.Cancelamento.Protocolo = System.Xml.XPath.Extensions.XPathSelectElement(nfe, "//b2u:nProt", xmlNsManager)?.Value;
                            item.Sefaz.Cancelamento.Chave = System.Xml.XPath.Extensions.XPathSelectElement(nfe, "//b2u:chNFe", xmlNsManager)?.Value;
                            item.Sefaz.Cancelamento.DataAutorizacao = System.Xml.XPath.Extensions.XPathSelectElement(nfe, "//b2u:dhRegEvento", xmlNsManager)?.Value.ToDateTimeNullable();
                        }

                    }
                }
                else if (retorno.Documento.Situacao.Codigo == 102)
                {
                    item.Sefaz.Status = NotaFiscalSefazStatus.Inutilizada;
                }

                // Save, movement refresh and reload happen whatever the situation code, so every
                // accepted consultation stores its log line.
                _data.Save(item);

                var s = new Saida();
                var saida = s.GetAll(null, new entities.Saida { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                if ((saida?.NotaFiscal?.ID).ToHasValue())
                    s.UpdateStatus(saida.ID);
                else
                {
                    var e = new Entrada();
                    var entrada = e.GetAll(null, new entities.Entrada { NotaFiscal = new entities.NotaFiscal { ID = item.ID } }).FirstOrDefault();

                    if ((entrada?.NotaFiscal?.ID).ToHasValue())
                        e.UpdateStatus(entrada.ID);
                }

                // When this is called from cancellation or voiding, the reloaded invoice returned
                // here is what those methods continue with.
                item = Get(item.ID);
            }
            else
                throw new BusinessException($"Retorno: {retorno.Mensagem.Codigo}-{retorno.Mensagem.Descricao}, Situação: {retorno.Documento.Situacao.Codigo}-{retorno.Documento.Situacao.Descricao}");

            return item;
        }
    }
}
