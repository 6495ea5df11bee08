/*
 * Serves the screens and JSON endpoints for supply orders (PedidoAbastecimento) and for the items
 * checked in their conference. The GET actions return bare partial views. Every POST action builds
 * its own ralmelio.biz object with the current user's credentials, calls it, and wraps the outcome
 * in a JsonResponse that is serialized and returned as application/json. An exception inside an
 * action's try block becomes a Falha response carrying the exception message, not an HTTP error,
 * so clients must check Status. No state is shared between actions or requests.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// ASP.NET MVC turns away unauthenticated requests before any action below runs, so
    /// User.GetCredentials is only reached for a signed-in user.
    /// </summary>
    [Authorize]
    public class PedidoAbastecimentoController : Controller
    {
        //
        // GET: /PedidoAbastecimento/
        public ActionResult Index()
        {
            // PartialView renders the view named after the action without a layout page; Detail,
            // Add and Edit take no id and pass no model, so any data must come later through the
            // POST actions.
            return PartialView();
        }

        //
        // GET: /PedidoAbastecimento/Detail/5
        public ActionResult Detail()
        {
            return PartialView();
        }

        //
        // GET: /PedidoAbastecimento/Add
        public ActionResult Add()
        {
            return PartialView();
        }

        //
        // GET: /PedidoAbastecimento/Edit/5
        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// Like the views above, these two return partial views with no model.
        /// </summary>
        public ActionResult Consulta()
        {
            return PartialView();
        }

        public ActionResult Conferencia()
        {
            return PartialView();
        }

        /// <summary>
        /// Loads one order by its key. The clock starts before the business object is built, so the
        /// reported time covers construction and lookup but not serialization.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                var result = biz.Get(id);

                jsr.Data = result;
                jsr.Status = JsonResponseStatus.Êxito;

                // N2 gives two decimals in the current culture, so a call taking 0.2534 s reports
                // "0.25 segundos." where the culture uses a point.
                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Data is never assigned in this branch, so a failed request carries only Status,
                // Message and the exception.
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            // Serialization runs after the try block, so an error while serializing is not turned
            // into a Falha response and reaches MVC as an ordinary exception.
            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// chaves, filtro and the filtroDe/filtroAte pair are handed to biz.GetAll unchanged. MVC
        /// model binding fills each entity from form fields prefixed with its own parameter name,
        /// which keeps the three filters apart.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(String chaves, PedidoAbastecimento filtro, PedidoAbastecimento filtroDe, PedidoAbastecimento filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento() { Credentials = User.GetCredentials() };

                // Missing paging values default to skip 0 and take 20. A request with neither asks
                // for skip 0, take 20; a request with skip 40 and no take asks for skip 40, take
                // 20.
                var results = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);

                jsr.Data = results;
                jsr.Status = JsonResponseStatus.Êxito;

                // results.Count counts only the rows returned for this page. N0 groups thousands,
                // so 1234 rows in 0.5 s reads "1,234 registro(s) 0.50 segundos." under a culture
                // using those separators.
                jsr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", results.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same filter arguments as GetAll but no sort or paging values, and returns
        /// biz.Count's result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(String chaves, PedidoAbastecimento filtro, PedidoAbastecimento filtroDe, PedidoAbastecimento filtroAte)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento() { Credentials = User.GetCredentials() };

                jsr.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The product filter, the origin branch, the target branch and the plan go straight to
        /// biz.GetAllProdutos. filialOrigem and filial bind from separately prefixed form fields.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllProdutos(String chaves, Produto filtro, Filial filialOrigem, Filial filial, PlanoAbastecimento planoAbastecimento)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.GetAllProdutos(chaves, filtro, filialOrigem, filial, planoAbastecimento);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Whatever biz.PrepareNewByPlano builds from the plan and the two branches is returned as
        /// Data. The action does not save it.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewByPlano(PlanoAbastecimento planoAbastecimento, Filial filialOrigem, Filial filial)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.PrepareNewByPlano(planoAbastecimento, filialOrigem, filial);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Only item.ID is read from the posted order. The romaneio is generated from that key, and
        /// all other bound fields are ignored. No timing is taken, so Message is not set on
        /// success.
        /// </summary>
        [HttpPost]
        public ActionResult Close(PedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.GenerateRomaneio(item.ID);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same shape as Close, but the key goes to GenerateRomaneioConferencia.
        /// </summary>
        [HttpPost]
        public ActionResult CloseConferencia(PedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.GenerateRomaneioConferencia(item.ID);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes only item.ID to GenerateConferencia and returns its result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult GerarConferencia(PedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.GenerateConferencia(item.ID);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Status and DataConclusao are overwritten on the server before saving, so values the
        /// client posted for them are discarded. Every other field bound into item goes to biz.Save
        /// as posted.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(PedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                item.Status = StatusPedidoAbastecimento.Cancelado;
                item.DataConclusao = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.Save(item);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Marks one conference item as checked and stamps DataConferido with the server time
        /// before saving.
        /// </summary>
        [HttpPost]
        public ActionResult ConferirItem(ItemConferenciaPedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                item.Conferido = true;
                item.DataConferido = DateTime.Now;

                // A count below the original records the shortfall as cancelled. For example,
                // original 10 and counted 7 sets QuantidadeCancelada to 3. A count equal to or
                // above the original leaves QuantidadeCancelada as posted.
                if (item.QuantidadeOriginal > item.Quantidade)
                    item.QuantidadeCancelada = item.QuantidadeOriginal - item.Quantidade;

                var biz = new ralmelio.biz.ItemConferenciaPedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.Save(item);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Puts an item back to its unchecked state. An item with original 10, counted 7 and
        /// cancelled 3 is saved with Quantidade 10, QuantidadeCancelada 0 and Conferido false.
        /// </summary>
        [HttpPost]
        public ActionResult ReverterConferenciaItem(ItemConferenciaPedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                item.Conferido = false;
                item.QuantidadeCancelada = 0;
                item.Quantidade = item.QuantidadeOriginal;

                var biz = new ralmelio.biz.ItemConferenciaPedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.Save(item);
                jsr.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the whole posted order to biz.Save and returns its result as Data, with the
        /// elapsed time in Message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PedidoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.Save(item);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Data stays unset on success, so the client receives only Status and the timing message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PedidoAbastecimento { Credentials = User.GetCredentials() };

                biz.Delete(id);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
