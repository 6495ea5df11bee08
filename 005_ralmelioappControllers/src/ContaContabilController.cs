/*
 * Exposes ContaContabil records to an authenticated client through a fixed request pattern. Four
 * GET actions return partial views with no model. Eight POST actions each build a new
 * biz.ContaContabil carrying the caller's credentials, call one method on it, and wrap the outcome
 * in a JsonResponse. On success Status is Êxito, Message gives the elapsed seconds, and Data holds
 * the biz result in every action except Delete. Any exception turns the reply into Status Falha
 * with the exception's message and the exception object, and no state is shared between requests.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize on the class covers every action below, so the POST actions only run for an
    /// authenticated User whose credentials can be looked up.
    /// </summary>
    [Authorize]
    public class ContaContabilController : Controller
    {
        /// <summary>
        /// Passes no model to the partial view, so no record data leaves this action; records are
        /// returned only by the JSON actions of this controller.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Like Index, passes no model, so the record to show is not loaded here.
        /// </summary>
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
        /// The id is a non-nullable Guid, so a request without a parsable id fails during MVC
        /// parameter binding, before the body runs, and then gets no JSON envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The envelope starts empty; if the biz call throws, Data stays unset and the catch
            // block fills only Status, Message and Exception.
            var ret = new JsonResponse();
            String json;
            try
            {
                // Wall-clock start for the elapsed-time message; for example, a call taking 1.237
                // s yields "1.24 segundos." with the decimal separator of the current culture.
                var ini = DateTime.Now;
                // A fresh biz object for each request receives the credentials before any method
                // is called on it.
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                ret.Data = metodo.Get(id);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // Catches any failure from the credential lookup, the biz call or the message
                // formatting; the reply still goes out as normal content, so only Status marks the
                // failure.
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            // Serializing outside the try writes the envelope after both success and failure; an
            // exception thrown by JsonSerialize itself is not caught here.
            json = ret.JsonSerialize();
            // The client receives exactly the text from JsonSerialize under an application/json
            // content type and must read Status to tell success from failure.
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

         /// <summary>
         /// Missing skip and take default to 0 and 20; for example, a request with skip=40 and no
         /// take passes 40 and 20 to the biz layer.
         /// </summary>
         [HttpPost]
       public ActionResult GetAll(string chaves, ContaContabil filtro, string sortExpression, int? skip, int? take)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                var items =
                    metodo.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                ret.Data = items;
                ret.Status = JsonResponseStatus.Êxito;
                // The item count is formatted N0, with no decimals, ahead of the timing; for
                // example, 20 items in 0.5 s give "20 registro(s) 0.50 segundos." under an en-US
                // culture.
                ret.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and filtro as GetAll but no sort or paging, and returns the biz
        /// Count result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, ContaContabil filtro)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                ret.Data = metodo.Count(chaves, filtro);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(ContaContabil item)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                // The posted item goes to the biz Prepare unchanged, and the controller returns
                // its result without inspecting it.
                ret.Data = metodo.Prepare(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                // Takes no input, so only the biz layer decides the object that comes back.
                ret.Data = metodo.PrepareNew();
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewSubconta(ContaContabil item)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                // The posted item is passed unchanged to PrepareNewSubconta, and its result
                // becomes Data.
                ret.Data = metodo.PrepareNewSubconta(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(ContaContabil item)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                // Returns the result of the biz Save as Data, not the posted item.
                ret.Data = metodo.Save(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.ContaContabil { Credentials = User.GetCredentials() };
                // The biz Delete returns nothing, so Data is never set and success is shown by
                // Status alone.
                metodo.Delete(id);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
    }
}
