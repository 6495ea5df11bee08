/*
 * Serves JSON endpoints for a payable-cheque entity and its settlement (LiquidacaoChequePagar)
 * records, plus four partial views. Each data action builds a fresh ralmelio.biz.ChequePagar
 * carrying the caller's credentials and calls one method on it or on its LiquidacaoChequePagar
 * member. The result goes into a JsonResponse with a success status and an elapsed-time message.
 * Any exception instead becomes a failure status carrying the exception's message and object. The
 * response is serialized with JsonSerialize and returned as raw application/json content; no state
 * is kept between requests.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ralmelio.app.Controllers {
    /// <summary>
    /// Placed on the class, this makes every action, the views included, reject unauthenticated
    /// requests before its body runs, so User holds an authenticated identity when GetCredentials
    /// is called.
    /// </summary>
    [Authorize]
    public class ChequePagarController : Controller {
        #region Views
        /// <summary>
        /// The four view actions return only partial markup with no model and never touch the biz
        /// layer.
        /// </summary>
        public ActionResult Index() {
            return PartialView();
        }

        public ActionResult Detail() {
            return PartialView();
        }

        public ActionResult Add() {
            return PartialView();
        }

        public ActionResult Edit() {
            return PartialView();
        }
        #endregion

        [HttpPost]
        public ActionResult Get(Guid id) {
            var response = new JsonResponse();
            try {
                // The start time is taken before the biz object is built, so the reported time
                // covers construction as well as the call.
                var n = DateTime.Now;
                // Credentials are assigned in the object initializer, so they are already set
                // before any biz method runs on this request's instance.
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                // For an elapsed 1.2345 seconds, "{0:N2}" gives "1.23 segundos." with a decimal
                // separator that follows the current culture, for example "1,23" under pt-BR.
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                // Any exception becomes a failure response, including one thrown while building
                // the biz object or reading credentials. The action does not set an HTTP error
                // code, so clients must check the Status field.
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                // The exception object is stored on the response alongside its message.
                response.Exception = e;
            }

            // Serialization runs outside the try block, so an exception thrown by JsonSerialize is
            // not turned into a failure response and propagates to MVC instead.
            var jsonResponse = response.JsonSerialize();
            // ContentResult is used with an explicit content type so the client receives exactly
            // the string JsonSerialize produced.
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, ralmelio.entities.ChequePagar filtro, ralmelio.entities.ChequePagar filtroDe, ralmelio.entities.ChequePagar filtroAte, string sortExpression, int? skip, int? take) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                // Missing paging values default here: a post with skip=40 and no take calls the
                // biz layer with 40 and 20, and one with neither calls it with 0 and 20.
                var l = b.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = l;
                response.Status = JsonResponseStatus.Êxito;
                // The message reads l.Count, so the value returned by GetAll must expose Count.
                // With 1234 rows, "{0:N0}" gives "1,234" or "1.234" depending on culture.
                response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", l.Count, (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, ralmelio.entities.ChequePagar filtro, ralmelio.entities.ChequePagar filtroDe, ralmelio.entities.ChequePagar filtroAte) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.Count(chaves, filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Totalize(string chaves, ralmelio.entities.ChequePagar filtro, ralmelio.entities.ChequePagar filtroDe, ralmelio.entities.ChequePagar filtroAte) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                // The result is cast to Dictionary<string, object>. If Totalize returns any other
                // runtime type, the InvalidCastException is raised inside the try block and
                // reported as a failure.
                response.Data = (Dictionary<string, object>)b.Totalize(chaves, filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        /// <summary>
        /// This action has no [HttpPost], so unlike the other data actions it answers any HTTP
        /// verb. It reaches the settlement record through the LiquidacaoChequePagar member of the
        /// credentialed parent biz object.
        /// </summary>
        public ActionResult GetLiquidacaoChequePagar(Guid id) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.LiquidacaoChequePagar.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllLiquidacaoChequePagar(ralmelio.entities.LiquidacaoChequePagar filtro, ralmelio.entities.LiquidacaoChequePagar filtroDe, ralmelio.entities.LiquidacaoChequePagar filtroAte, string sortExpression, int? skip, int? take) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                var l = b.LiquidacaoChequePagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = l;
                response.Status = JsonResponseStatus.Êxito;
                // As in GetAll, the message depends on the returned list exposing Count.
                response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", l.Count, (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult CountLiquidacaoChequePagar(ralmelio.entities.LiquidacaoChequePagar filtro, ralmelio.entities.LiquidacaoChequePagar filtroDe, ralmelio.entities.LiquidacaoChequePagar filtroAte) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.LiquidacaoChequePagar.Count(filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew() {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.PrepareNew();
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(ralmelio.entities.ChequePagar item) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewLiquidacaoChequePagar(ralmelio.entities.ChequePagar cheque) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.LiquidacaoChequePagar.PrepareNew(cheque);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareLiquidacaoChequePagar(ralmelio.entities.LiquidacaoChequePagar item) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.LiquidacaoChequePagar.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(ralmelio.entities.ChequePagar item) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                response.Data = b.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id) {
            var response = new JsonResponse();
            try {
                var n = DateTime.Now;
                var b = new ralmelio.biz.ChequePagar() { Credentials = User.GetCredentials() };
                // A failing delete surfaces only through the catch below, as a failure status with
                // the exception's message.
                b.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - n).TotalSeconds);
            }
            catch (Exception e) {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            var jsonResponse = response.JsonSerialize();
            return new ContentResult { Content = jsonResponse, ContentType = "application/json" };
        }
    }
}
