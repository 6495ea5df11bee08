/*
 * Handles retail orders for an authenticated client. It serves partial views for listing, detail,
 * add and edit. Its JSON actions cover the order header, the order's items and its payments. Each
 * JSON action creates a new ralmelio.biz.PedidoVarejo. The item and payment actions set
 * credentials from the current User and then work through the ItemPedidoVarejo and
 * PagamentoPedidoVarejo members of that object. Every JSON response uses the JsonResponse envelope
 * with a Status, a timing message, the data on success, and the exception on failure. Nothing
 * persists between calls.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorization is declared once here and covers all actions below.
    /// </summary>
    [Authorize]
    public class PedidoVarejoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        /// <summary>
        /// Add and Edit only render markup; the data for Edit is loaded by the client through Get.
        /// </summary>
        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// Returns a single order by id, or a Falha envelope carrying the exception message.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                r.Data = bPedidoVarejo.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the other controllers in this set, this listing takes no filtroEm list. Its
        /// filters are filtro, filtroDe and filtroAte plus sort and paging. Skip defaults to 0 and
        /// take to 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, PedidoVarejo filtro, PedidoVarejo filtroDe, PedidoVarejo filtroAte, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                var lista = bPedidoVarejo.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? new int(), take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                // The reported count is the length of the returned page, capped by take when the
                // business layer honors it.
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, PedidoVarejo filtro, PedidoVarejo filtroDe, PedidoVarejo filtroAte)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                // The total is computed from the same three filter objects used by GetAll, with no
                // paging.
                r.Data = bPedidoVarejo.Count(chaves, filtro, filtroDe, filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// The bound item goes straight to Save with no separate Prepare step here, and Data holds
        /// Save's return value.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PedidoVarejo item)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                r.Data = bPedidoVarejo.Save(item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// Success leaves Data unassigned; the client should rely on Status and Message only.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                bPedidoVarejo.Delete(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists the items of retail orders. Credentials from User are set before the call into the
        /// ItemPedidoVarejo member, so the query runs with the caller's identity. There is no
        /// chaves argument here. Paging defaults are skip 0 and take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllItem(ItemPedidoVarejo filtro, ItemPedidoVarejo filtroDe, ItemPedidoVarejo filtroAte, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                bPedidoVarejo.Credentials = User.GetCredentials();
                var lista = bPedidoVarejo.ItemPedidoVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? new int(), take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                // For example, 20 items fetched in 0.1 s read "20 registro(s) 0.10 segundos.".
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts the items matching the same three filters as GetAllItem. The result c is both the
        /// Data and the figure in the message.
        /// </summary>
        [HttpPost]
        public ActionResult CountItem(ItemPedidoVarejo filtro, ItemPedidoVarejo filtroDe, ItemPedidoVarejo filtroAte)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                bPedidoVarejo.Credentials = User.GetCredentials();
                var c = bPedidoVarejo.ItemPedidoVarejo.Count(filtro, filtroDe, filtroAte);
                r.Data = c;
                r.Status = JsonResponseStatus.Êxito;
                // Here the number in the message is the total match count, not a page size,
                // because c comes from Count.
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", c, (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        /// <summary>
        /// This action has no [HttpPost] attribute, so MVC routes any HTTP method to it. The other
        /// JSON actions accept only POST. It lists payments through the PagamentoPedidoVarejo
        /// member, with credentials set first and paging defaulting to skip 0 and take 20.
        /// </summary>
        public ActionResult GetAllPagamento(PagamentoPedidoVarejo filtro, PagamentoPedidoVarejo filtroDe, PagamentoPedidoVarejo filtroAte, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bPedidoVarejo = new ralmelio.biz.PedidoVarejo();
                bPedidoVarejo.Credentials = User.GetCredentials();
                // The filter objects are model-bound from the query string or form, whichever the
                // request carries.
                var lista = bPedidoVarejo.PagamentoPedidoVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? new int(), take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // The envelope is returned in the same way as the POST actions, with HTTP 200 for both
            // success and failure.
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }
    }
}
