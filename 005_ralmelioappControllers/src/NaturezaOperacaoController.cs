/*
 * Backs the operation-nature screens. Four actions return partial views with no model. POST
 * actions offer the full set of business calls on biz.NaturezaOperacao: read, count, build a new
 * item, prepare, save and delete. Filtering uses a single entity instance bound from the request,
 * together with the chaves string. Every JSON action creates a fresh business object and times the
 * call. On success it returns Data and Êxito, and on any exception it returns Falha with the
 * exception message and object, always serialized as application/json. Here preparation is exposed
 * as separate actions rather than being chained inside Save.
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
    public class NaturezaOperacaoController : Controller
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
        /// Add and Edit, like Index and Detail, only return their partial view. No record is loaded
        /// here.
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
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                // The biz prefix is needed because the imported entities namespace also declares
                // NaturezaOperacao.
                var bo = new biz.NaturezaOperacao();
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

        /// <summary>
        /// MVC binds filtro from request fields prefixed with its name. The entity is forwarded as
        /// bound.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, entities.NaturezaOperacao filtro, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.NaturezaOperacao();
                // Null skip and take become 0 and 20. A take of 0 sent by the client is kept as 0.
                var data = bo.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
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
        public ActionResult Count(string chaves, entities.NaturezaOperacao filtro)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.NaturezaOperacao();
                // Takes the same chaves and filtro as GetAll but ignores sorting and paging.
                response.Data = bo.Count(chaves, filtro);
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

        /// <summary>
        /// Takes no input. It returns whatever bo.PrepareNew builds, and this action saves nothing.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.NaturezaOperacao();
                response.Data = bo.PrepareNew();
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

        /// <summary>
        /// Returns the result of bo.Prepare for the posted item without saving it. Data therefore
        /// holds the prepared entity, and the client must send it to Save separately.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(entities.NaturezaOperacao item)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.NaturezaOperacao();
                response.Data = bo.Prepare(item);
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

        /// <summary>
        /// No Prepare step is called here, unlike GrupoController.Save. The object bound from the
        /// request reaches bo.Save as is, and Data holds Save's return value.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities.NaturezaOperacao item)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.NaturezaOperacao();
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
                var bo = new biz.NaturezaOperacao();
                // Delete returns no value, so Data is not assigned. Success is signalled only by
                // Status and the timing in Message.
                bo.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // Exceptions from Delete are reported in the same Falha envelope as every other
                // action, including the exception object.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Runs after both branches. The HTTP status is left at its default, so callers must
            // check Status in the body.
            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }
    }
}
