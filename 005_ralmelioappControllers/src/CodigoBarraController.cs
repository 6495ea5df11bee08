/*
 * Exposes the Get, GetAll, Save and Delete operations of ralmelio.biz.CodigoBarra as JSON actions
 * for authenticated users, next to a view-only Index. Each POST action builds its own
 * ralmelio.biz.CodigoBarra and times the call to the matching business method. It wraps the
 * outcome in a JsonResponse: Êxito with the elapsed seconds in Message, or Falha carrying the
 * exception's message and the exception itself. Nothing is shared between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;
using ralmelio.analytics;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class CodigoBarraController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(string codigoBarra)
        {
            // Created outside the try so the catch can still fill it, and serialization below
            // always has an object to work on.
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                // The elapsed time covers building the business object plus the call; 0.4567 s
                // elapsed is shown as "0.46 segundos.".
                DateTime inicio = DateTime.Now;
                ralmelio.biz.CodigoBarra codigoBarraBiz = new ralmelio.biz.CodigoBarra();

                // Looked up by the codigoBarra string itself, not by a Guid; the return value
                // becomes Data unchanged.
                jsonResponse.Data = codigoBarraBiz.Get(codigoBarra);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                // The client still gets a normal response carrying this JSON, so callers must read
                // Status rather than the HTTP status code.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(CodigoBarra filtro)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.CodigoBarra codigoBarraBiz = new ralmelio.biz.CodigoBarra();
                List<CodigoBarra> lista = codigoBarraBiz.GetAll(filtro);

                jsonResponse.Data = lista;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // N0 and N2 follow the current culture: 1500 rows in 0.25 s give "1,500
                // registro(s) 0.25 segundos." under an English culture. A null list would throw
                // here inside the try and be reported as Falha.
                jsonResponse.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(CodigoBarra item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.CodigoBarra codigoBarraBiz = new ralmelio.biz.CodigoBarra();

                jsonResponse.Data = codigoBarraBiz.Save(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// id is a non-nullable Guid, so a missing or malformed value fails during parameter
        /// binding, before the try, and is not turned into a Falha response.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.CodigoBarra codigoBarraBiz = new ralmelio.biz.CodigoBarra();

                // Any result of Delete is not captured, so Data stays unset and only Status and
                // Message report the outcome.
                codigoBarraBiz.Delete(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }
    }
}
