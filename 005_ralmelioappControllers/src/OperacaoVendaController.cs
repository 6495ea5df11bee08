/*
 * Exposes create, read, update and delete endpoints for OperacaoVenda records to an authenticated
 * client. Four GET actions return partial views. The POST actions each build a fresh
 * ralmelio.biz.OperacaoVenda and return its result inside a JsonResponse envelope serialized as
 * application/json. Saving runs the business object's Prepare before Save. Only GetAll copies the
 * caller's credentials onto the business object. A payment-condition draft is obtained through the
 * business object's CondicaoPagamentoOperacao member. Each request builds its own business object
 * and shares no state with other requests.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action, including the view-returning ones, requires an authenticated user.
    /// </summary>
    [Authorize]
    public class OperacaoVendaController : Controller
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
        /// Add and Edit both render their own partial with no model; the record an edit form shows
        /// has to be fetched separately through Get.
        /// </summary>
        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Success fills Status, Data and Message; failure fills Status, Message and Exception
            // and leaves Data unset.
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                // The id arrives through MVC model binding as a Guid, so a value that cannot be
                // parsed is handled by the binder before this call is made.
                r.Data = bOperacaoVenda.Get(id);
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

        [HttpPost]
        public ActionResult GetAll(string chaves, OperacaoVenda filtro, OperacaoVenda filtroDe, OperacaoVenda filtroAte, List<OperacaoVenda> filtroEm, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                // Credentials are taken from the request's User and set before GetAll, so the
                // listing runs with the identity of the caller.
                bOperacaoVenda.Credentials = User.GetCredentials();
                // Missing paging values default to skip 0 and take 20. For example, skip 40 with
                // no take passes 40 and 20.
                var lista = bOperacaoVenda.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                // The count shown is the number of rows in this page, not the total; the total
                // comes from the separate Count action with the same filter arguments.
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
        public ActionResult Count(string chaves, OperacaoVenda filtro, OperacaoVenda filtroDe, OperacaoVenda filtroAte, List<OperacaoVenda> filtroEm)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                // Count takes the same filter arguments as GetAll, minus the sort and paging
                // values, so a client can pair the two calls to build a pager.
                r.Data = bOperacaoVenda.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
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
        /// Builds a new payment-condition entry for the posted sale operation. The item is
        /// model-bound from the request, passed as is, and whatever PrepareNew returns becomes
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewCondicaoPagamento(OperacaoVenda item)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                r.Data = bOperacaoVenda.CondicaoPagamentoOperacao.PrepareNew(item);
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
        /// Takes no input and returns the business object's starting value for a new record,
        /// typically to fill an Add form before the first Save.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                r.Data = bOperacaoVenda.PrepareNew();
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
		/// Prepare runs first and its return value replaces the bound item, so Save receives the
		/// prepared object, not the raw request data. If Prepare throws, nothing is saved and the
		/// failure envelope is returned.
		/// </summary>
		[HttpPost]
        public ActionResult Save(OperacaoVenda item)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                item = bOperacaoVenda.Prepare(item);
                // Data carries Save's return value, letting the client read back what was stored.
                r.Data = bOperacaoVenda.Save(item);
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
        /// Only Status and Message are set here; Data stays unassigned because Delete's result is
        /// not captured.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOperacaoVenda = new ralmelio.biz.OperacaoVenda();
                bOperacaoVenda.Delete(id);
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
    }
}
