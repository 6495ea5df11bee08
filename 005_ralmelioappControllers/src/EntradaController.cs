/*
 * Serves stock entries (Entrada) to an authenticated MVC front end. Four actions return partial
 * views; the rest are POST endpoints that create a biz.Entrada carrying the caller's credentials,
 * hand it the request, and wrap the result in a JsonResponse. Each JSON action times its work and
 * reports success with the elapsed seconds, or catches any exception into a failure status with
 * its message, and always answers with a JSON ContentResult. PrepareXml stores its prepared entry
 * in TempData so that a later ExportXml request can copy its operation nature onto a fiscal note
 * parsed from a second upload. EmiteEntradaPorXml merges note items into an entry in resumable
 * steps and then saves it.
 */
using ralmelio.analytics;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using Entrada = ralmelio.entities.Entrada;
using PosicaoEntrada = ralmelio.entities.PosicaoEntrada;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action here requires an authenticated user, which is also what lets
    /// User.GetCredentials() build the credentials passed to the business layer.
    /// </summary>
    [Authorize]
    public class EntradaController : Controller
    {
        // GET: Entrada
        public ActionResult Index()
        {
            // Returns the view without a layout, so the markup is meant to be inserted into an
            // existing page; data for it comes later from the JSON actions below.
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        public ActionResult Fiscal()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid? id)
        {
            // The response envelope is built before the try block, so the catch can fill the same
            // object and serialization happens on both paths.
            var ret = new JsonResponse();

            try
            {
                // The start time is taken here, so the elapsed seconds in Message cover only the
                // business call.
                var dtBegin = DateTime.Now;

                // A missing id is sent to the business layer as Guid.Empty rather than rejected
                // here, so how an empty id is handled is decided by biz.Entrada.Get.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.Get(id ?? Guid.Empty);
                ret.Status = JsonResponseStatus.Êxito;
                // Elapsed time goes out with two decimals, for example 0.4567 seconds becomes
                // "0.46 segundos.".
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                // Failures are reported inside the JSON body with the Falha status, not through an
                // HTTP error code, so clients must check Status rather than the HTTP result.
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            // Serializing by hand into a ContentResult gives the JSON the application/json content
            // type on both the success and failure paths.
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, Entrada filtro, Entrada filtroDe, Entrada filtroAte, string sortExpression, int? skip, int? take)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Paging and sorting fall back when the client omits them: sortExpression goes
                // through ToDefault with "Emissao desc, Codigo desc" as the fallback, skip
                // defaults to 0 and take to 20, so a bare request returns at most the first 20
                // entries.
                var entradas = new biz.Entrada() { Credentials = User.GetCredentials() }.GetAll(chaves, filtro, sortExpression.ToDefault("Emissao desc, Codigo desc"), skip ?? 0, take ?? 20);

                ret.Data = entradas;
                ret.Status = JsonResponseStatus.Êxito;
                // The message combines the number of rows returned with the timing, for example 20
                // rows in 1.5 seconds gives "20 registro(s) 1.50 segundos.".
                ret.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", entradas.Count, (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, Entrada filtro, Entrada filtroDe, Entrada filtroAte)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Takes the same keys and filter as GetAll, so a client can get the total row
                // count to page through GetAll results.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.Count(chaves, filtro);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Asks the business layer for a blank entry with its initial values, so the client
                // does not build one from scratch.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.PrepareNew();
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(Entrada item)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Passes the partly filled entry posted by the client back to the business layer,
                // which returns it prepared.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.Prepare(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareXml(Entrada item)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // The upload checks run in order: no file at all, then a null first file, then a
                // zero-length file, and each one throws a message that the catch sends back as a
                // Falha response.
                if (Request.Files.Count == 0)
                    throw new ApplicationException("Nenhum arquivo foi enviado.");

                // Only the first uploaded file is read; any further files in the request are
                // ignored.
                var file = Request.Files[0];

                if (file == null)
                    throw new ApplicationException("O conteúdo do arquivo parece estar núlo.");

                if (file.ContentLength == 0)
                    throw new ApplicationException("O arquivo '" + file.FileName + "' parece estar vazio.");

                var doc = new XmlDocument();
                // With the resolver cleared, the document loads without fetching DTDs or external
                // entities it refers to.
                doc.XmlResolver = null;
                doc.Load(file.InputStream);

                // The prepared entry is returned to the client and also kept in TempData under
                // "Entrada", which is where ExportXml looks for it on a later request.
                ret.Data = TempData["Entrada"] = new biz.Entrada() { Credentials = User.GetCredentials() }.PrepareXml(item, doc);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewItem(string codigoProdutoOuBarras, Entrada entrada)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Prepares a single item through the ItemEntrada member of the business object,
                // from a code that may be a product code or a barcode, in the context of the entry
                // being edited.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.ItemEntrada.PrepareNew(codigoProdutoOuBarras, entrada);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(Entrada item)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Save returns the stored entry, and that result is what the client receives as
                // Data.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.Save(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid? id)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Only the status and timing are returned here; Data stays unset, since Delete
                // gives back no value.
                new biz.Entrada() { Credentials = User.GetCredentials() }.Delete(id ?? Guid.Empty);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult FillChaveAcesso(Entrada item)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Gives the entry to the business layer to fill in its access key and returns the
                // updated entry.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.FillChaveAcesso(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Cancel(Guid? id)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Cancels by id, and a missing id goes through as Guid.Empty the same way as in
                // Get and Delete.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.Cancel(id ?? Guid.Empty);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GenerateRomaneio(Guid? id)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Each Generate action takes an id or an entry, has biz.Entrada produce the
                // derived document, and returns what it gives back.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.GenerateRomaneio(id ?? Guid.Empty);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GenerateFinanceiro(Entrada entrada)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Unlike the other Generate actions, this one takes the full posted entry, which
                // goes to GenerateFinanceiroEntrada.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.GenerateFinanceiroEntrada(entrada);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GenerateNotaFiscal(Guid? id)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.GenerateNotaFiscal(id ?? Guid.Empty);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GenerateNotaFiscalXml(Guid? id)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // Same upload checks as PrepareXml, with one more: the file's declared content
                // type must be text/plain, compared case-insensitively, before the body is parsed
                // as XML.
                if (Request.Files.Count == 0)
                    throw new ApplicationException("Nenhum arquivo foi enviado.");

                var file = Request.Files[0];

                if (file == null)
                    throw new ApplicationException("O conteúdo do arquivo parece estar núlo.");

                if (file.ContentType.ToLower() != "text/plain")
                    throw new ApplicationException("O arquivo '" + file.FileName + "' não estão no formato correto (text/plain).");

                if (file.ContentLength == 0)
                    throw new ApplicationException("O arquivo '" + file.FileName + "' parece estar vazio.");

                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file.InputStream);

                // The parsed document is paired with the entry id, and the business layer produces
                // the fiscal note from both.
                ret.Data = new biz.Entrada() { Credentials = User.GetCredentials() }.GenerateNotaFiscalXml(id ?? Guid.Empty, doc);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetXmlByChave(string chave)
        {
            var ret = new JsonResponse();
            // This business object is created without Credentials, unlike the biz.Entrada
            // instances used by the other actions.
            var bizEspecieSerie = new biz.EspecieSerie() ;

            try
            {
                // Splits the access key into its parts; the result is used only when it has
                // exactly nine entries, so for any other key Data stays unset while Status is
                // still Êxito.
                var info = biz.NotaFiscal.GetInfoChaveNFe(chave);

                if ((info != null)&& (info.Count==9))
                {
                    var modelo = info["ModeloFiscal"];
                    var numero = info["Numero"];
                    var serie = info["Serie"];

                    // Looks up the series type for the key's fiscal model and keeps only the first
                    // match, which is null when none exists.
                    var especieSerie = bizEspecieSerie.GetAll(modelo, true).FirstOrDefault();

                    // An anonymous object carries the series type along with the number and series
                    // taken from the key, so the client can fill those fields.
                    ret.Data = new { EspecieSerie = especieSerie, Numero = numero, Serie = serie };
                }

                ret.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult ExportXml(Model.UploadRequest data)
        {
            var ret = new JsonResponse();

            try
            {
                var dtBegin = DateTime.Now;

                // All four conditions must hold: a non-empty file, the exact content type
                // "text/xml", and an entry left in TempData by an earlier PrepareXml call. If any
                // fails, the body never sets Status or Data, so the response has JsonResponse's
                // default values.
                if (data.File != null && data.File.ContentLength > 0 && data.File.ContentType == "text/xml" && TempData["Entrada"] != null)
                {
                    var entrada = TempData["Entrada"] as Entrada;

                    //Leitura do XML
                    var xml_doc = new XmlDocument();
                    xml_doc.XmlResolver = null;
                    xml_doc.Load(data.File.InputStream);

                    // This local named biz hides the namespace prefix for the rest of the block,
                    // so the parser instance is called through it.
                    var biz = new biz.NotaFiscal();

                    // The note comes from the uploaded XML, but its operation nature and fiscal
                    // operation group come from the stored entry, and the null-conditional makes
                    // the group null when the entry has no operation nature.
                    var notaFiscal = biz.PrepareNew(xml_doc);
                    notaFiscal.NaturezaOperacao = entrada.NaturezaOperacao;
                    notaFiscal.GrupoFiscalOperacao = entrada.NaturezaOperacao?.GrupoFiscalOperacao;
                    ret.Data = notaFiscal;

                    ret.Status = JsonResponseStatus.Êxito;
                    ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dtBegin).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult EmiteEntradaPorXml(entities.NotaFiscal nota, Entrada entrada, Int32 index)
        {
            var ret = new JsonResponse();

            try
            {
                // When the posted entry has no Nome, it is replaced entirely by a freshly prepared
                // one, so any other fields the client sent with it are lost.
                if (string.IsNullOrWhiteSpace(entrada.Nome)) {
                    var bizEntrada = new ralmelio.biz.Entrada() { Credentials = User.GetCredentials() };
                    entrada = bizEntrada.PrepareNew();
                }

                entrada.NotaFiscal = nota;

                // The check on Itens runs after the note is attached to the entry, and a null item
                // list fails the whole request.
                if (nota.Itens == null)
                    throw new Exception("Nota nao encontrada");



                // Skip is applied to the items in the order they were received, and only the
                // remaining items are then sorted by Sequencia; index tells where a resumed call
                // picks up.
                foreach (var itemNota in from a in nota.Itens.Skip(index) orderby a.Sequencia select a)
                {
                    // Each note item is matched to stock through its Referencia read as a barcode,
                    // and the barcode's SKU supplies the product, variant and position.
                    var barcode = new biz.CodigoBarra().Get(itemNota.Referencia);
                    if (barcode != null)
                    {
                        // Entry items are keyed by product code and variant code, so two note
                        // lines for the same SKU merge into one entry item.
                        var itemEntrada = entrada.Itens.FirstOrDefault(a => a.Variante.Codigo == barcode.SKU.Variante.Codigo && a.Produto.Codigo == barcode.SKU.Produto.Codigo);

                        if (itemEntrada == null)
                        {
                            itemEntrada = new entities.ItemEntrada();
                            itemEntrada.Produto = barcode.SKU.Produto;
                            itemEntrada.Variante = barcode.SKU.Variante;
                            // Prices are copied only when an item is first created; later merges
                            // add to the quantity and total but keep the first line's unit and net
                            // prices.
                            itemEntrada.PrecoLiquido1 = itemNota.PrecoLiquido;
                            itemEntrada.PrecoUnitario1 = itemNota.PrecoUnitario;
                            itemEntrada.Quantidade = itemNota.Quantidade;
                            itemEntrada.ValorTotal = itemNota.ValorTotal;
                            itemEntrada.Posicoes = new List<PosicaoEntrada>();
                            entrada.Itens.Add(itemEntrada);
                        }
                        else
                        {
                            itemEntrada.Quantidade = itemEntrada.Quantidade + itemNota.Quantidade;
                            itemEntrada.ValorTotal = itemEntrada.ValorTotal + itemNota.ValorTotal;
                        }

                        // Within an item, positions are keyed by position, product and variant
                        // code, so repeated barcodes for one position add to its quantity. For
                        // example, two note lines of 3 and 2 units give a single position of 5.
                        var posicao = itemEntrada.Posicoes.FirstOrDefault(a => a.SKU.Posicao.Codigo == barcode.SKU.Posicao.Codigo && a.SKU.Produto.Codigo == barcode.SKU.Produto.Codigo && a.SKU.Variante.Codigo == barcode.SKU.Variante.Codigo);

                        if (posicao != null)
                        {
                            posicao.Quantidade = posicao.Quantidade + itemNota.Quantidade;
                        }
                        else
                        {
                            posicao = new PosicaoEntrada();
                            posicao.Quantidade = itemNota.Quantidade;
                            posicao.SKU = barcode.SKU;
                            itemEntrada.Posicoes.Add(posicao);
                        }
                    }
                    else
                    {
                        // An unknown barcode stops the loop with a success status, returning the
                        // entry merged so far and Index set to that item's Sequencia minus one.
                        // For example, an item with Sequencia 4 returns Index 3, so the client can
                        // deal with it and call again.
                        ret.Status = JsonResponseStatus.Êxito;
                        ret.Data = new { Index = itemNota.Sequencia - 1, Entrada = entrada };

                        return new ContentResult { Content = ret.JsonSerialize(), ContentType = "application/json" };
                    }
                }

                // Entry totals are recomputed from all items, including those merged in earlier
                // calls, and an entry with no items gets zeros.
                entrada.Quantidade = entrada.Itens?.Sum(a => a.Quantidade) ?? 0.0;
                entrada.ValorTotal = entrada.Itens?.Sum(a => a.ValorTotal) ?? 0;
                // The recipient branch comes from the note, and its Empresa is set to the note's
                // recipient, so the branch object carries a reference back to its company.
                entrada.Destinatario = nota.Destinatario.Filial;
                entrada.Destinatario.Empresa = nota.Destinatario;
                entrada.Emitente = nota.Emitente;
                entrada.NotaFiscal = nota;
                // The entry is saved only after every remaining item resolved to a barcode, and
                // the saved result replaces the local entry.
                entrada = new biz.Entrada() { Credentials = User.GetCredentials() }.Save(entrada);

                ret.Status = JsonResponseStatus.Êxito;
                // Index -1 tells the client that all items were processed and the entry was saved.
                ret.Data = new { Index = -1, Entrada = entrada };
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }

            var content = ret.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

    }
}
