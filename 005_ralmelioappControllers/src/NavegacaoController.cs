/*
 * Serves administrator-only endpoints for Navegacao records: a partial view, plus POST actions
 * that get, list, count, prepare, duplicate, save and delete entries and start update generation.
 * Each action first tests the caller's credentials with DefaultCredentials.IsAdministrador and
 * redirects to Home/AccessDenied if that fails. After the check it builds a new
 * ralmelio.biz.Navegacao with the same credentials and calls one business method. The result, a
 * status and an elapsed-time message go into a JsonResponse. Exceptions are caught and reported in
 * that same envelope, so a business failure still yields a JSON body rather than an error page.
 */
using System;
using System.Web.Mvc;
using ralmelio.app.Helper;
using static ralmelio.biz.Security;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// [Authorize] makes MVC turn away anonymous requests before any action runs; the
    /// IsAdministrador checks inside each action narrow access further among authenticated users.
    /// </summary>
    [Authorize]
    public class NavegacaoController : Controller
    {
        public ActionResult Index()
        {
            // Non-administrators get a redirect instead of the view. The same check opens every
            // action below, so a new action needs it too to keep the controller admin-only.
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
            {
                return RedirectToAction("AccessDenied", "Home");
            }

            // PartialView with no name resolves the view from the action name and renders it
            // without the layout page.
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // For these POST actions the denial is an HTTP redirect, not a JsonResponse, so a
            // script caller gets a redirect or the AccessDenied page instead of a Status field.
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                // Timing starts after the permission check, so the reported seconds cover only
                // building the business object and the call. For example, a 0.4567 s span formats
                // as 0.46 under N2, with the current culture's decimal separator.
                DateTime start = DateTime.Now;
                // A new business object is made per request with the caller's credentials; the
                // controller holds no fields, so no state carries over between requests here.
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                r.Data = biz.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                // A failure still produces a normal HTTP response: the exception text goes into
                // Message and the exception object into Exception. How much of that reaches the
                // client depends on JsonSerialize.
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            // The content type is set by hand, so the envelope goes out as application/json
            // exactly as JsonSerialize produced it.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, Navegacao filtro, string sortExpression, int? skip, int? take)
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                // When the paging values are missing, skip becomes 0 and take becomes 20. The sort
                // expression goes through ToDefault with 'Modulo, Tipo, SequenciaEstruturada' as
                // its argument. ToDefault is an extension method, so a null sortExpression does
                // not throw by itself at this call.
                var data = biz.GetAll(chaves, filtro, sortExpression.ToDefault("Modulo, Tipo, SequenciaEstruturada"), skip ?? 0, take ?? 20);
                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                // N0 prints the size of the returned collection with culture grouping, e.g. '20
                // registro(s) 0.12 segundos.'.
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
        public ActionResult Count(string chaves, Navegacao filtro)
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                // Count takes the same chaves and filtro as GetAll but no sort or paging, so one
                // set of filter values can be sent to both.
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
        public ActionResult PrepareNew()
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                r.Data = biz.PrepareNew();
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
        public ActionResult Prepare(Navegacao entity)
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                // Prepare and Duplicate both post an entity to the business layer and return what
                // it hands back, so the client should use the returned object rather than its own
                // copy.
                r.Data = biz.Prepare(entity);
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
        public ActionResult Duplicate(Navegacao entity)
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                r.Data = biz.Duplicate(entity);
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
        public ActionResult Save(Navegacao item)
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                // The object that Save returns, not the posted item, goes back as Data.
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
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                // Delete returns nothing, so Data is not assigned here; on success the envelope
                // carries only Status and Message.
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

        [HttpPost]
        public ActionResult GenerateUpdate()
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Navegacao { Credentials = User.GetCredentials() };
                biz.GenerateUpdate();

                // Data is cleared explicitly; the outcome of GenerateUpdate is reported only
                // through the fixed success text followed by the elapsed time.
                r.Data = null;
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("Updates gerados com êxito. {0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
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
