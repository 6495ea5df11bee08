/*
 * ASP.NET MVC controller that serves four partial views and a set of JSON endpoints over a
 * receivable-cheque business object and its nested settlement (liquidação) records. Every JSON
 * action follows one path: build a fresh ralmelio.biz.ChequeReceber carrying the current user's
 * credentials, call one operation on it, and wrap the result in a JsonResponse with a status and
 * an elapsed-time message. Any exception is caught and turned into a failure response rather than
 * an HTTP error. No state survives between requests, because each action builds its own business
 * object. Settlement operations go through that object's LiquidacaoChequeReceber member.
 */
using ralmelio.analytics;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;

using ChequeReceber = ralmelio.entities.ChequeReceber;
using LiquidacaoChequeReceber = ralmelio.entities.LiquidacaoChequeReceber;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Applies to every action in the class, so MVC rejects unauthenticated requests before any
    /// action body or business call runs.
    /// </summary>
    [Authorize]
    public class ChequeReceberController : Controller
    {
        // GET: ChequeReceber
        public ActionResult Index()
        {
            // With no view name, PartialView renders the view named after the action (Index)
            // without a layout page.
            return PartialView();
        }

        // GET: ChequeReceber
        public ActionResult Detail()
        {
            // Renders the Detail view as a fragment; record data is fetched separately through the
            // JSON actions below.
            return PartialView();
        }

        // GET: ChequeReceber
        public ActionResult Add()
        {
            // Renders the Add view as a fragment with no model; a blank record comes from
            // PrepareNew instead.
            return PartialView();
        }

        // GET: ChequeReceber
        public ActionResult Edit()
        {
            // Renders the Edit view as a fragment with no model; the record itself is loaded
            // through Get.
            return PartialView();
        }

        /// <summary>
        /// Get, like the other JSON endpoints in this class, accepts only POST.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The response object is created before the try, so the success and failure paths both
            // fill in and serialize this same instance.
            var jsonResponse = new JsonResponse();

            try
            {
                // Wall-clock start time, read before the business object is built, so the timing
                // covers both construction and the call.
                var tsInicio = DateTime.Now;
                // Credentials are read inside the try, so a failure while obtaining them becomes a
                // Falha response, not an unhandled error.
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                jsonResponse.Data = biz.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // N2 uses the current culture with two decimals; an elapsed time of 0.1234 s gives
                // "0.12 segundos." (or "0,12" under a comma-decimal culture).
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Failure path shared by all JSON actions: the exception text becomes the message
                // and the exception object is attached to the response.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            // ContentResult keeps the default HTTP 200 status even on failure, so callers must
            // read Status in the body to tell success from failure.
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, ChequeReceber filtro, ChequeReceber filtroDe, ChequeReceber filtroAte,
            string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Paging defaults: a missing skip becomes 0 and a missing take becomes 20, so a
                // request with neither returns the first 20 rows. An explicit take of 0 is not
                // null and is passed through as 0.
                var dados = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip.GetValueOrDefault(), take ?? 20);
                jsonResponse.Data = dados;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Reads Count on the returned list, so a null result would throw here and be
                // reported as a failure. For 3 rows in 0.5 s the message reads "3 registro(s) 0.50
                // segundos."
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", dados.Count, (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same key and filter parameters as GetAll but no sorting or paging, so a client
        /// can get the total for the same query.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, ChequeReceber filtro, ChequeReceber filtroDe, ChequeReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Data carries whatever the business Count returns for the given key string and
                // filters.
                jsonResponse.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Totalize takes the same filters as Count, so its totals apply to the same set of
        /// records.
        /// </summary>
        [HttpPost]
        public ActionResult Totalize(string chaves, ChequeReceber filtro, ChequeReceber filtroDe, ChequeReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // The totals object comes back unchanged as Data; its shape is defined by the
                // business layer.
                jsonResponse.Data = biz.Totalize(chaves, filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input; the business layer builds the starting values for a new record.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // The prepared object is returned unsaved, for the Add view to fill in.
                jsonResponse.Data = biz.PrepareNew();
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends a partly edited record to the business layer and returns the object its Prepare
        /// produces.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(ChequeReceber item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Whatever Prepare returns replaces the client's copy as Data.
                jsonResponse.Data = biz.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Save's return value goes back to the client as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ChequeReceber item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Any validation or persistence exception thrown by Save surfaces to the client
                // only as Falha plus the exception message.
                jsonResponse.Data = biz.Save(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Delete returns no record.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Nothing is assigned to Data here, so the response carries whatever default
                // JsonResponse gives it.
                biz.Delete(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }
        #region LiquidacaoChequeReceber

        /// <summary>
        /// Unlike the other JSON actions, this one has no HttpPost attribute, so MVC routes any
        /// HTTP method to it, including GET.
        /// </summary>
        public ActionResult GetLiquidacaoChequeReceber(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // Settlement records are reached through the parent business object's
                // LiquidacaoChequeReceber member, not through a separate business class.
                jsonResponse.Data = biz.LiquidacaoChequeReceber.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike GetAll for cheques, there is no chaves parameter here; filtering uses only the
        /// three filter objects.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoChequeReceber(LiquidacaoChequeReceber filtro, LiquidacaoChequeReceber filtroDe, LiquidacaoChequeReceber filtroAte,
            string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };

                // Same paging defaults as GetAll: skip 0 and take 20 when the client omits them.
                var dados = biz.LiquidacaoChequeReceber.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip.GetValueOrDefault(), take ?? 20);
                jsonResponse.Data = dados;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Same message format as GetAll; a null list would fail on Count and be reported
                // as a failure.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", dados.Count, (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same filters as GetAllLiquidacaoChequeReceber, without paging, so it can count
        /// the same query.
        /// </summary>
        [HttpPost]
        public ActionResult CountLiquidacaoChequeReceber(LiquidacaoChequeReceber filtro, LiquidacaoChequeReceber filtroDe, LiquidacaoChequeReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                jsonResponse.Data = biz.LiquidacaoChequeReceber.Count(filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Receives the parent cheque rather than a settlement, so the business layer can base the
        /// new settlement on it.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewLiquidacaoChequeReceber(ChequeReceber cheque)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // The new settlement is returned unsaved; this file has no save action for
                // settlements.
                jsonResponse.Data = biz.LiquidacaoChequeReceber.PrepareNew(cheque);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns whatever the settlement's Prepare produces for a partly edited settlement
        /// record.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareLiquidacaoChequeReceber(LiquidacaoChequeReceber item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var tsInicio = DateTime.Now;
                var biz = new ralmelio.biz.ChequeReceber { Credentials = User.GetCredentials() };
                // The prepared settlement replaces the client's copy as Data, following the same
                // pattern as the cheque-level Prepare.
                jsonResponse.Data = biz.LiquidacaoChequeReceber.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - tsInicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var jsonData = jsonResponse.JsonSerialize();
            return new ContentResult { Content = jsonData, ContentType = "application/json" };
        }
        #endregion


    }
}
