/*
 * Serves the TipoCliente screens to signed-in users. Four partial-view actions pass no model, and
 * five POST-only actions return JSON. Each JSON action creates a fresh biz.TipoCliente, times the
 * call and records the result or failure in a JsonResponse, which it serializes into a
 * ContentResult. On success Status is Êxito and Message shows the seconds taken. On failure Status
 * is Falha and Message holds the exception's message. Save always calls Prepare before Save.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The Authorize filter blocks unauthenticated requests to every action here.
    /// </summary>
    [Authorize]
    public class TipoClienteController : Controller
    {
        #region Actions

        #region Razor

        /// <summary>
        /// Renders the view named after the action without a layout; none of these four views
        /// receives a model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }
        #endregion

        #region Json

        /// <summary>
        /// Only POST matches. An id that cannot bind fails before the body, outside the catch.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                // Started before the business object is created, so its construction is part of
                // the timing.
                var now = DateTime.Now;

                var biz = new biz.TipoCliente();
                jsonResponse.Data = biz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Two decimals in the current culture, e.g. 2.005 seconds prints as "2.01
                // segundos." or "2.00 segundos." depending on rounding of the double.
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TipoCliente();
                // ativo goes straight to the business call. Null skip and take become 0 and 20.
                var services = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // services.Count drives the message, e.g. 7 records in 0.1 seconds read "7
                // registro(s) 0.10 segundos." A null result throws here and is reported as Falha.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Exceptions become a JSON reply instead of propagating, so the HTTP status stays
                // 200 and callers must check Status.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TipoCliente();
                // Counts by the same chaves and ativo that GetAll accepts, with no paging.
                jsonResponse.Data = biz.Count(chaves, ativo);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(TipoCliente item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TipoCliente();
                // Prepare's return value replaces the bound item before Save, so any change it
                // makes is what gets stored.
                item = biz.Prepare(item);
                jsonResponse.Data = biz.Save(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TipoCliente();
                // Data stays unassigned because Delete returns no value.
                biz.Delete(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }
        #endregion

        #endregion
    }
}
