/*
 * Exposes administrative operations on asynchronous-service records and their events as POST
 * actions that return JSON, plus an Index action that renders a partial view. Every action except
 * SaveNewEvento first checks whether the caller's credentials belong to an administrator, and
 * redirects to Home/AccessDenied if not. Each action then creates a new biz.ServicoAssincrono,
 * makes one call to it, and wraps the result in a JsonResponse with a status, a timing message
 * and, on failure, the caught exception. Actions share no state with each other or across
 * requests.
 */
namespace ralmelio.app.Controllers
{
    using ralmelio.app.Helper;
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// Class-level [Authorize] requires an authenticated user for every action; the IsAdministrador
    /// checks inside each action narrow that further.
    /// </summary>
    [Authorize]
    public class ServicoAssincronoController : Controller
    {

        /// <summary>
        /// Renders the partial view, with no layout, for administrators only.
        /// </summary>
        public ActionResult Index()
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The denial is a redirect rather than a JsonResponse, so an AJAX caller of this POST
            // receives a redirect response instead of the JSON envelope with Falha status.
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                // The start time is taken before the biz object is constructed, so the reported
                // seconds cover construction plus the lookup, measured on the local wall clock.
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();
                var item = biz.Get(id);

                json.Data = item;
                json.Status = JsonResponseStatus.Êxito;
                // The record count is the literal 1 and is not derived from item. N2 formats
                // seconds to two decimals in the current culture, so 0.1234 seconds shows as 0.12,
                // or 0,12 under a comma-decimal culture.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                // Any exception from the biz layer is caught, so the action still returns an
                // ordinary content result and signals the failure only through Status Falha,
                // Message and the attached exception.
                json.Message = exc.Message;
                json.Exception = exc;
            }
            // Serialization runs outside the try block, so an exception from JsonSerialize is not
            // turned into a Falha response and propagates out of the action.
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Returns one page of records that match chaves and filtro, ordered by sortExpression. MVC
        /// model binding builds filtro from the posted fields.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, entities.ServicoAssincrono filtro, string sortExpression, int? skip, int? take)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();
                // Missing skip becomes 0 and missing take becomes 20, so a request with neither
                // returns the first 20 records, and skip=40 with no take returns records 41 to 60
                // of the sorted result.
                var list = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);

                json.Data = list;
                json.Status = JsonResponseStatus.Êxito;
                // list.Count is the size of this page, not the number of all matching records; the
                // Count action takes the same chaves and filtro without paging.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Puts in Data whatever biz.Count returns for the same chaves and filtro that GetAll
        /// accepts, with no skip or take, so a client can use it alongside paged GetAll calls.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, entities.ServicoAssincrono filtro)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();
                json.Data = biz.Count(chaves, filtro);
                json.Status = JsonResponseStatus.Êxito;
                // This message reports only elapsed seconds, with no record count.
                json.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Persists item through biz.Save and returns in Data the object that biz.Save gives back.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities.ServicoAssincrono item)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();

                // Reassigning item makes Data carry the object returned by biz.Save instead of the
                // posted, model-bound input.
                item = biz.Save(item);

                json.Data = item;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };
        }

        /// <summary>
        /// Loads a single event by its Guid and reports it with the same fixed count of 1 as Get.
        /// </summary>
        [HttpPost]
        public ActionResult GetEvento(Guid id)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();
                var item = biz.GetEvento(id);

                json.Data = item;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Lists the events of one asynchronous service, identified by servicoAssincronoID, using
        /// the same paging defaults as GetAll: 0 for skip and 20 for take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllEvento(Guid servicoAssincronoID, string sortExpression, int? skip, int? take)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();
                var list = biz.GetAllEvento(servicoAssincronoID, sortExpression, skip ?? 0, take ?? 20);

                json.Data = list;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Saves an event through biz.SaveEvento; as in Save, Data holds the returned object rather
        /// than the posted one.
        /// </summary>
        [HttpPost]
        public ActionResult SaveEvento(entities.EventoServicoAssincrono item)
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();

                item = biz.SaveEvento(item);

                json.Data = item;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };
        }

        /// <summary>
        /// No IsAdministrador check runs here, so any user admitted by the class-level [Authorize]
        /// reaches biz.SaveNewEvento. This is a different biz method from the one SaveEvento uses.
        /// </summary>
        [HttpPost]
        public ActionResult SaveNewEvento(entities.EventoServicoAssincrono item)
        {
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.ServicoAssincrono();

                // The biz result replaces the bound item, so the client receives whatever
                // SaveNewEvento returns.
                item = biz.SaveNewEvento(item);

                json.Data = item;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", 1, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };
        }
    }
}
