/*
 * Serves the Marca screens: four GET actions return partial views with no model, and five POST
 * actions forward a call to a fresh biz.Marca and wrap the result in a JsonResponse. Each POST
 * action follows one pattern. It starts a timer and calls the business object, then sets Status to
 * Êxito with the elapsed seconds as Message; on any exception it sets Falha with the exception's
 * message and object instead. It then serializes the response and returns it as application/json
 * content. Because failures are caught and serialized too, a client has to read Status rather than
 * the HTTP result to tell success from failure.
 */
using System;
using System.IO.Compression;
using System.Linq;

using System.Web.Mvc;
using System.Web.Security;

using ralmelio.biz;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// [Authorize] on the class applies to every action, so none of them runs for an
    /// unauthenticated request.
    /// </summary>
    [Authorize]
    public class MarcaController : Controller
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
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The response is created before the try so the success path and the catch branch fill
            // the same instance, and the serialization below runs in either case.
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.Marca s = new biz.Marca();

                ret.Data = s.Get(id);

                ret.Status = JsonResponseStatus.Êxito;
                // Elapsed time covers building the business object and the call, not
                // serialization; for 0.1234 s the message reads 0.12 segundos., with the decimal
                // separator of the current culture.
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult GetAll(
            string chaves,
            bool? ativo,
            string sortExpression,
            int? skip,
            int? take)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.Marca s = new biz.Marca();

                // Missing paging values fall back to skip 0 and take 20, so a request with neither
                // asks for the first 20 rows; sortExpression goes through as received, even when
                // null.
                var r = s.GetAll(
                    chaves, ativo,
                    sortExpression, skip ?? 0, take ?? 20);

                ret.Data = r;

                ret.Status = JsonResponseStatus.Êxito;
                // N0 prints r.Count with group separators and no decimals, e.g. 1234 as 1,234 in
                // an en-US culture; it is the size of the returned list, not a filtered total.
                ret.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", r.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult Count(
            string chaves,
            bool? ativo)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.Marca s = new biz.Marca();

                // Takes the same filters as GetAll, without sorting or paging.
                ret.Data = s.Count(chaves, ativo);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });

        }

        [HttpPost]
        public ActionResult Save(entities.Marca item)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.Marca s = new biz.Marca();

                // Prepare runs before Save and its return value replaces the posted item, so Save
                // receives only the prepared entity.
                item = s.Prepare(item);

                ret.Data = s.Save(item);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse ret = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                biz.Marca s = new biz.Marca();

                // Delete returns nothing, so Data is left unset and only Status and Message tell
                // the outcome.
                s.Delete(id);

                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = string.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = e.Message;
                ret.Exception = e;
            }
            string jsonret = ret.JsonSerialize();
            return (new ContentResult() { Content = jsonret, ContentType = "application/json" });
        }
    }
}
