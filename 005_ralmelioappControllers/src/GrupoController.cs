/*
 * Serves the group screens: four actions return model-less partial views, and POST actions read,
 * count, save and delete through biz.Grupo. Every POST action builds a fresh business object, so
 * no state is shared between requests. Each wraps its call in the same envelope: Data, Êxito and
 * elapsed seconds on success, or Falha with the exception's message and object on failure. Save is
 * the only action that chains two business calls. Prepare runs before Save, and Save receives
 * Prepare's output.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using System.Web.Hosting;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class GrupoController : Controller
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
        /// Like Index and Detail, Add only returns its partial view, with no model.
        /// </summary>
        public ActionResult Add()
        {
            return PartialView();
        }

        /// <summary>
        /// Returns its partial view with no model. The record is not loaded here.
        /// </summary>
        public ActionResult Edit()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                // The biz prefix is required because the imported entities namespace also declares
                // Grupo.
                var bo = new biz.Grupo();
                response.Data = bo.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Grupo();
                // Omitted skip and take fall back to 0 and 20. A null ativo is forwarded as null.
                var data = bo.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);
                response.Data = data;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{data.Count:N0} registro(s) {(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Grupo();
                // Uses the same chaves and ativo filters as GetAll, without sorting or paging.
                response.Data = bo.Count(chaves, ativo);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(entities.Grupo item)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Grupo();
                // The result of Prepare replaces the posted item, so Save gets the prepared object
                // rather than the raw one bound from the request. Reversing the order or
                // discarding the return value would send unprepared data to Save.
                item = bo.Prepare(item);
                // Data carries whatever Save returns, not the posted item.
                response.Data = bo.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Grupo();
                // Delete yields no value, so Data is never assigned here. On success only Status
                // and Message tell the client that it worked.
                bo.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // A failure in Delete arrives here in the same form as any read failure, with the
                // exception message and object.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Runs after either branch. The HTTP status is left at its default, so the Status
            // field is the only success signal.
            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }
    }
}
