/*
 * Serves four partial views and five POST actions that get, list, count, save and delete series
 * through ralmelio.biz.EspecieSerie. Each POST action builds a new business object, times the call
 * with DateTime.Now, and fills a Helper.JsonResponse with the data, Êxito and the elapsed seconds,
 * or with Falha, the exception message and the exception. That response is serialized and written
 * as application/json content in both cases, so a failure reaches the client as an ordinary
 * response whose Status must be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Fiscal document series: the same JSON response shape as the company actions, backed by
    /// ralmelio.biz.EspecieSerie.
    /// </summary>
    [Authorize]
    public class EspecieSerieController : Controller
    {
        /// <summary>
        /// The four view actions take no input and render the partial view of the same name without
        /// a layout.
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

        /// <summary>
        /// Data is whatever biz.Get returns for the id; the message carries only the elapsed time,
        /// e.g. 0.0456 s becomes "0.05 segundos." with the current culture's decimal separator.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var result = new Helper.JsonResponse();

            try
            {
                // The clock starts before the business object is built, so construction counts
                // toward the reported seconds, while serialization after the try block does not.
                var now = DateTime.Now;

                var biz = new ralmelio.biz.EspecieSerie();
                result.Data = biz.Get(id);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// A missing skip becomes 0 and a missing take 20, so a request sending neither passes 0
        /// and 20 to biz.GetAll along with chaves, ativo and sortExpression.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.EspecieSerie();
                var resultBiz = biz.GetAll(chaves, ativo, sortExpression, skip.GetValueOrDefault(0), take.GetValueOrDefault(20));
                result.Data = resultBiz;
                result.Status = Helper.JsonResponseStatus.Êxito;
                // The figure is resultBiz.Count, the number of items GetAll returned, formatted
                // with N0; e.g. 3 items in 0.5 s read "3 registro(s) 0.50 segundos."
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", resultBiz.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and ativo filters as GetAll but no sort or paging values; Data is
        /// the value biz.Count returns.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.EspecieSerie();
                result.Data = biz.Count(chaves, ativo);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(ralmelio.entities.EspecieSerie item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.EspecieSerie();
                // Prepare runs first and its return value replaces item, so Save receives the
                // prepared object rather than the one bound from the request; Data is what Save
                // returns.
                item = biz.Prepare(item);
                result.Data = biz.Save(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(System.Guid id)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.EspecieSerie();
                // Data stays unset on success; Status alone tells the client that Delete threw
                // nothing.
                biz.Delete(id);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
    }
}
