/*
 * Serves the TipoProduto screens to signed-in users. It has four model-less partial views and five
 * POST-only JSON actions. Every JSON action constructs its own biz.TipoProduto, measures elapsed
 * time with DateTime.Now and writes the outcome into a JsonResponse returned as application/json
 * text. Exceptions are caught and reported with Status Falha instead of being rethrown. Save
 * passes the bound item through Prepare first, then hands the prepared result to Save.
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
    /// The Authorize filter rejects unauthenticated requests before any action below executes.
    /// </summary>
    [Authorize]
    public class TipoProdutoController : Controller
    {
        #region Actions

        #region Razor

        /// <summary>
        /// Renders the same-named view without a layout and passes no model; Detail, Add and Edit
        /// follow the same pattern.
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
        /// Only POST requests reach this action. Binding failures for the non-nullable id happen
        /// before the try and get no JSON reply.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                // Timing begins before business-object construction, so that cost is included.
                var now = DateTime.Now;

                var biz = new biz.TipoProduto();
                jsonResponse.Data = biz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // Formats seconds with two decimals in the current culture, e.g. 0.333 becomes
                // "0.33".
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

                var biz = new biz.TipoProduto();
                // Passes ativo as-is. Omitted skip and take fall back to 0 and 20, so a bare
                // request asks for the first twenty.
                var services = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // For example, 3 records in 0.25 seconds read "3 registro(s) 0.25 segundos." A
                // null list throws on Count and is reported as Falha.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                // The reply carries the exception's message and object, while the HTTP status
                // remains 200.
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

                var biz = new biz.TipoProduto();
                // Takes the same chaves and ativo filters as GetAll, without sorting or paging.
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
        public ActionResult Save(TipoProduto item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TipoProduto();
                // Save receives what Prepare returns, not the raw bound item, so this order must
                // be kept.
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

                var biz = new biz.TipoProduto();
                // Nothing is returned from Delete, so only Status and Message are filled on
                // success.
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
