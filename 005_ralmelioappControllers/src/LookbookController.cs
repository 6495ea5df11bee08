/*
 * Serves the Lookbook screens and data. View actions return partial views, and POST actions read,
 * count, save and delete through a fresh ralmelio.biz.Lookbook per request. Unlike the sibling
 * controllers, GetAll and Count do not pass ativo on its own: they wrap it in a new Lookbook
 * entity that serves as the filter object. Every JSON action records the outcome, timing or
 * exception in a JsonResponse and returns it as serialized JSON with HTTP 200.
 */
using System.Web.Mvc;
using System;
using System.Linq;
using System.Web;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// All actions, including the view ones, require an authenticated user.
    /// </summary>
    [Authorize()]
    public class LookbookController : Controller
    {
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
            // Add and Edit share the same no-model pattern; form data arrives later through Save.
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        [HttpPost()]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                // Fully qualified because the unqualified Lookbook here is the entity type used as
                // the filter and Save parameter.
                var item = new ralmelio.biz.Lookbook();
                r.Data = item.Get(id);

                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // A failure is marked only in Status, with HTTP 200. The caught exception object is
            // included in the serialized body.
            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost()]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.Lookbook();
                // The filter is a new Lookbook entity with only Ativo set, so every other property
                // keeps its default value. When ativo is omitted, Ativo is null. Paging defaults
                // to skip 0 and take 20.
                var list = item.GetAll(chaves, new Lookbook { Ativo = ativo }, sortExpression, skip ?? 0, take ?? 20);
                r.Data = list;

                r.Status = JsonResponseStatus.Êxito;
                // Example: 45 rows in 2 s gives "45 registro(s) 2.00 segundos." Separators depend
                // on the current culture.
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.",
                    list.Count,
                    (DateTime.Now - inicio).TotalSeconds);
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

        [HttpPost()]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.Lookbook();
                // Builds the same filter object as GetAll, so a list and its count for the same
                // request agree on which rows match.
                r.Data = item.Count(chaves, new Lookbook { Ativo = ativo });

                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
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

        [HttpPost()]
        public ActionResult Save(Lookbook item)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new ralmelio.biz.Lookbook();
                // The posted entity goes to Save unchanged, with no Prepare step, and Data holds
                // whatever Save returns.
                r.Data = biz.Save(item);

                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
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

        [HttpPost()]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.Lookbook();
                // No Data is set on success; the timing message is the only content apart from
                // Status.
                item.Delete(id);

                r.Status = JsonResponseStatus.Êxito;
                // Errors from Delete, including a missing id, are caught below and come back as a
                // Falha status rather than an HTTP error.
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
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
