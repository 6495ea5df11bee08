/*
 * Gives authenticated users read-only JSON access to biz.ComposicaoCFOP, plus Index and Detail
 * actions that return model-less partial views. Get, GetAll and Count share one pattern. Each
 * creates a business object per request and fills a JsonResponse with Data, Êxito and the elapsed
 * seconds. On an exception the response instead carries Falha, the exception message and the
 * exception itself. The response is then serialized as application/json. Unlike the scalar filters
 * of the other controllers, GetAll and Count receive their criteria as entity instances.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.Mvc;
using ralmelio.app.Helper;
using System.Web.Hosting;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ComposicaoCFOPController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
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
                // The biz prefix is needed because the imported entities namespace also declares a
                // ComposicaoCFOP type.
                var bo = new biz.ComposicaoCFOP();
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
        public ActionResult GetAll(string chaves, entities.ComposicaoCFOP filtro, entities.ComposicaoCFOP filtroDe, entities.ComposicaoCFOP filtroAte, List<entities.ComposicaoCFOP> filtroEm, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.ComposicaoCFOP();
                // Null skip becomes 0 and null take becomes 20 before the call.
                var data = bo.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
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

            // Serialization sits outside the try block, so success and failure both reach the
            // client as a JSON body with the default HTTP status.
            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, entities.ComposicaoCFOP filtro, entities.ComposicaoCFOP filtroDe, entities.ComposicaoCFOP filtroAte, List<entities.ComposicaoCFOP> filtroEm)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.ComposicaoCFOP();
                // Count receives the same four filters as GetAll, without sorting or paging.
                response.Data = bo.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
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
    }
}
