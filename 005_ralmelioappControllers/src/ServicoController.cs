/*
 * Serves the Servico screens to signed-in users. Four actions return partial views, and five
 * POST-only actions call a new biz.Servico and wrap its result in a JsonResponse that is
 * serialized by hand. Every JSON action starts a clock, calls the business object, and sets Status
 * to Êxito with the elapsed seconds in Message. If anything throws, it sets Status to Falha with
 * the exception's message and object instead. Nothing is shared between requests, so the actions
 * can be called in any order.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The MVC Authorize filter runs before every action in this class, so an unauthenticated
    /// request never reaches a view or a business call.
    /// </summary>
    [Authorize]
    public class ServicoController : Controller
    {
        /// <summary>
        /// Renders the view named after the action without a layout page and passes no model;
        /// Detail, Add and Edit do the same.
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


        /// <summary>
        /// Only POST requests match this action. A missing or unparseable id fails model binding
        /// before the body runs, so that error never reaches the catch below.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                // The clock starts before the business object is built, so the reported time
                // includes its construction.
                var now = DateTime.Now;

                var biz = new biz.Servico();
                jsonResponse.Data = biz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // N2 uses the current culture with two decimals, e.g. 0.4567 elapsed seconds gives
                // "0.46 segundos." under en-US.
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                // The client always receives a JSON body, so it must read Status to tell success
                // from failure.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            // ContentResult keeps HTTP status 200 even when Status is Falha.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.Servico();
                // The active flag travels inside a Servico used as a filter object; a null ativo
                // stays null there.
                var parameters = new Servico { Ativo = ativo };
                // If the request omits paging values, the call uses skip 0 and take 20.
                var services = biz.GetAll(chaves, parameters, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // For example, 1234 records in 0.5 seconds read "1,234 registro(s) 0.50 segundos."
                // under en-US. A null result would throw on Count and be reported as Falha.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.Servico();
                var parameters = new Servico { Ativo = ativo };
                jsonResponse.Data = biz.Count(chaves, parameters);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(Servico item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.Servico();
                // The bound item goes to Save with no Prepare step, unlike the other controllers'
                // Save actions.
                jsonResponse.Data = biz.Save(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.Servico();
                // Delete yields no value, so Data is not assigned on success.
                biz.Delete(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
