/*
 * Serves the product screens: four GET actions return bare partial views, and the POST actions do
 * the data work by building a new ralmelio.biz.Produto with the current user's credentials,
 * calling one of its methods and wrapping the outcome in a JsonResponse. That wrapper carries
 * Data, a Status of Êxito or Falha, and a Message holding either the elapsed time or the exception
 * text. No state is kept between requests, because every action builds its own business object.
 * UploadExcel departs from this pattern and replies through MVC's Json helper instead.
 */
#region

#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

#endregion

#endregion

namespace ralmelio.app.Controllers {
    /// <summary>
    /// Every action requires an authenticated user, and the POST actions pass that user's
    /// credentials, obtained through the GetCredentials extension, to each business object they
    /// create.
    /// </summary>
    [Authorize]
    public class ProdutoController: Controller {
        #region Actions

        #region Page

        /// <summary>
        /// Page actions return a partial view with no model, so no product data is loaded here;
        /// data reaches the client only through the POST actions.
        /// </summary>
        public ActionResult Index() {
            return PartialView();
        }

        public ActionResult Detail() {
            return PartialView();
        }

        public ActionResult Add() {
            return PartialView();
        }

        public ActionResult Edit() {
            return PartialView();
        }

        /// <summary>
        /// Looks up one product by ID and returns it as Data; any exception raised by the lookup
        /// ends up as a Falha response, not an HTTP error.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id) {
            var response = new JsonResponse();

            try {
                // The clock starts before the business object is built, so the reported time
                // covers its construction as well as the Get call; for example, 1.5 s is formatted
                // by N2 as 1.50, using the current culture's decimal separator.
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            // The body is serialized by JsonResponse's own JsonSerialize and sent as raw content,
            // so its JSON shape follows that helper and not MVC's JsonResult; every JsonResponse
            // action ends with this same step.
            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Imports a spreadsheet by handing the uploaded file's stream to ProdutoImportacao; this
        /// action has no try/catch, so an import error propagates out of it instead of becoming a
        /// Falha response.
        /// </summary>
        [HttpPost]
        public ActionResult UploadExcel(HttpPostedFileBase file) {
            
            // A missing file field or a zero-byte upload is answered with success false and a
            // message, before any importer is created.
            if (file == null || file.ContentLength == 0)
                return Json(new {
                    success = false,
                    message = "Nenhum arquivo enviado"
                });

            var stream = file.InputStream;

            var importacao = new ralmelio.biz.ProdutoImportacao();

            importacao.ImportarPlanilha(stream);

            // Success is returned only after ImportarPlanilha returns, and the reply carries no
            // count or detail of what was imported.
            return Json(new {
                success = true,
            });
        }

        /// <summary>
        /// Resolves a code to a product by trying it first as a barcode and then as a product
        /// Codigo, and returns the fully loaded product.
        /// </summary>
        [HttpPost]
        public ActionResult GetByCode(String codigo) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var biz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };
                // Both business objects get the same credentials; because the barcode lookup runs
                // first, a value that is both a barcode and a product code resolves through the
                // barcode.
                var bizCodigoBarra = new ralmelio.biz.CodigoBarra { Credentials = User.GetCredentials() };

                var codigoBarra = bizCodigoBarra.Get(codigo);

                Produto item;

                // When the code matches a barcode, the product is the barcode's own, and Codigo
                // carries the barcode value.
                if (codigoBarra == null) {
                    // The fallback asks GetAll for products whose Codigo matches and takes the
                    // first one; if several match, the one chosen depends on the order GetAll
                    // returns.
                    item = biz.GetAll(null, new Produto { Codigo = codigo }, null, null, null).FirstOrDefault();

                    // The catch below turns this into a Falha response whose Message is "Produto
                    // não encontrado!".
                    if (item == null)
                        throw new Exception("Produto não encontrado!");
                } else {
                    // SKU and Produto are dereferenced directly, so if either is null the
                    // resulting NullReferenceException is reported as a Falha.
                    item = codigoBarra.SKU.Produto;
                }

                // The entry found is reloaded by ID and its variants attached afterwards, so
                // the returned item always carries Variantes.
                item = biz.Get(item.ID);
                item.Variantes = biz.GetAllVariante(item.ID);

                // Codigo is the barcode value when a barcode matched and null when the product was
                // found by its own code; a product-code hit yields { Codigo: null, Produto: ... }.
                response.Data = new { Codigo = codigoBarra?.Codigo, Produto = item };
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the search keys, every filter and the sort expression unchanged to the business
        /// layer, and returns the matching items.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(String chaves, Produto filtro, Produto filtroDe, Produto filtroAte, List<Produto> filtroEm, String sortExpression, Int32? skip, Int32? take) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                // Paging falls back to skip 0 and take 20 when the client omits them, so a request
                // without paging gets the first 20 items.
                var itens = produtoBiz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);

                response.Data = itens;
                response.Status = JsonResponseStatus.Êxito;
                // itens.Count counts only the items this call returned; for example, 20 items in
                // 1.5 s give "20 registro(s) 1.50 segundos." under en-US formatting, and the total
                // over all pages comes from the Count action.
                response.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", itens.Count, (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same keys and filters as GetAll but no sort or paging, and returns the number
        /// of matches as Data, which lets a client page through GetAll results.
        /// </summary>
        [HttpPost]
        public ActionResult Count(String chaves, Produto filtro, Produto filtroDe, Produto filtroAte, List<Produto> filtroEm) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns whatever PrepareNew builds as Data; the action takes no input, so the result
        /// depends only on the credentials and the business layer.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew() {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNew();
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Each PrepareNew* action that follows takes the product as the client currently holds it,
        /// bound from the request, and returns the business layer's result for it; the controller
        /// adds only the credentials, the timing and the JSON wrapper.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewVariante(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewVariante(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewPrecoProduto(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewPrecoProduto(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewMidia(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewMidia(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewCodigoBarra(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewCodigoBarra(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// The similar product is identified by a code string posted along with the item, and any
        /// error the business layer raises for that code comes back as a Falha with its message.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewSimilar(Produto item, String codigoProdutoSimilar) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewSimilar(item, codigoProdutoSimilar);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Has the same shape as PrepareNewSimilar, but the extra string is the code of the product
        /// to combine.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewCombinado(Produto item, String codigoProdutoCombinado) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.PrepareNewCombinado(item, codigoProdutoCombinado);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }


        /// <summary>
        /// Data is Prepare's return value, not the posted item, so the client receives the item as
        /// the business layer returns it.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// The item goes to GenerateCodigoBarra exactly as bound from the request, with no
        /// validation in the controller.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateCodigoBarra(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.GenerateCodigoBarra(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Data is Save's return value rather than the bound item, so any value set during the save
        /// reaches the client only through it.
        /// </summary>
        [HttpPost]
        public ActionResult Save(Produto item) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                response.Data = produtoBiz.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// Data is never set here, so the client learns the outcome of a delete from Status and
        /// Message alone.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id) {
            var response = new JsonResponse();

            try {
                var tempoInicio = DateTime.Now;

                var produtoBiz = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };

                produtoBiz.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - tempoInicio).TotalSeconds);
            } catch (Exception ex) {
                response.Status = JsonResponseStatus.Falha;

                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();

            return new ContentResult { Content = content, ContentType = "application/json" };
        }
        #endregion

        #endregion
    }
}
