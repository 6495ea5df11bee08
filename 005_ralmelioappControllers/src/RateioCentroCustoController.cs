/*
 * Serves partial views and JSON endpoints for RateioCentroCusto records to any authenticated user;
 * no administrator check is made. Each POST action creates a ralmelio.biz.RateioCentroCusto and
 * calls one method on it. It wraps the result, a status and the elapsed time in a JsonResponse,
 * which is serialized and returned as application/json. Exceptions are caught and returned as a
 * Falha status in the same envelope.
 */
using System;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class RateioCentroCustoController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit pass no model; each renders the partial view named after its
        /// action, without a layout.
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

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.RateioCentroCusto();
                r.Data = biz.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception from building the business object or from the call becomes a Falha
                // response carrying its message, while the HTTP response itself still succeeds.
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, RateioCentroCusto filtro, string sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.RateioCentroCusto();
                // sortExpression is passed on unchanged, so an omitted sort reaches the business
                // layer as null. Paging falls back to skip 0 and take 20 when the client leaves it
                // out.
                var data = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                // The count in the message is the size of the returned page; for example, 20 rows
                // in 0.05 s gives '20 registro(s) 0.05 segundos.'.
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, RateioCentroCusto filtro)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.RateioCentroCusto();
                // Count receives the same chaves and filtro as GetAll without paging, so both can
                // be called with one set of filter values.
                r.Data = biz.Count(chaves, filtro);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(RateioCentroCusto item)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.RateioCentroCusto();
                // The object that Save returns is sent back as Data in place of the client's
                // posted copy.
                r.Data = biz.Save(item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.RateioCentroCusto();
                // No Data is set after Delete; only Status and the timing message signal success.
                biz.Delete(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
