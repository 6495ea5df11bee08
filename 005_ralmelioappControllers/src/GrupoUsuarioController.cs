/*
 * Serves the user-group screens. Four GET actions return partial views for AJAX loading, and the
 * POST actions called from script each wrap one call on a biz.GrupoUsuario business object and
 * return JSON. Every POST action has the same shape: it starts a timer and calls the business
 * method. On success it fills a JsonResponse with the data, a success status and the elapsed
 * seconds. On any exception it records a failure status, the exception message and the exception
 * object. Either way the response is serialized into an application/json ContentResult. An
 * administrator check guards the Add and Edit views and the Save and Delete actions; the other
 * actions only require an authenticated user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using Newtonsoft.Json;
using ralmelio.analytics;
using System.Web.UI;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize covers every action, so anonymous requests never reach any of them; the
    /// administrator checks inside some actions are an additional rule on top of this.
    /// </summary>
    [Authorize]
    public class GrupoUsuarioController : Controller
    {
        // INICIO Metodos para chamada AJAX de views

        /// <summary>
        /// método GET para carregar a view do html Index.cshtml
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // No model is passed, so the view gets only its markup from this action.
            return PartialView();
        }
        /// <summary>
        /// método GET para carregar a view do html Detail.cshtml
        /// </summary>
        /// <returns></returns>
        public ActionResult Detail()
        {
            return PartialView();
        }
        /// <summary>
        /// método GET para carregar a view do html Add.cshtml
        /// </summary>
        /// <returns></returns>
        public ActionResult Add()
        {
            // Non-administrators are redirected to Home/AccessDenied instead of receiving the Add
            // view.
            if (!biz.Security.DefaultCredentials.IsAdministrador(this.User.GetCredentials()))
                return this.RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }
        /// <summary>
        /// método GET para carregar a view do html Edit.cshtml
        /// </summary>
        /// <returns></returns>
        public ActionResult Edit()
        {
            // Same administrator rule as Add, so only administrators can load the edit form.
            if (!biz.Security.DefaultCredentials.IsAdministrador(this.User.GetCredentials()))
                return this.RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }

        // FIM Metodos para chamada AJAX de views

        // INICIO Metodos para chamada AJAX do javascript

        /// <summary>
        /// Métdo POST para Get
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The response object is created before the try block, so the success path and the
            // failure path both serialize the same object at the end.
            JsonResponse response = new JsonResponse();
            try
            {
                // The start time is captured for the message. For example, an elapsed 0.1234 s is
                // formatted with N2 as "0.12 segundos.", and the decimal separator follows the
                // current culture.
                DateTime dt = DateTime.Now;

                var item = new biz.GrupoUsuario();
                // The business object's result goes into Data unchanged; no credentials are set on
                // it for this call.
                response.Data = item.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Every exception, including ones from the business layer, becomes a failure
                // response. The HTTP status stays 200, so the client must inspect Status to detect
                // errors.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            // Serialization happens outside the try block, so a failure here is not turned into a
            // JSON failure response.
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para GetAll
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetAll(string chaves,GrupoUsuario filtro,string sortExpression,int? skip,int? take)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.GrupoUsuario();
                // When skip and take are absent they default to 0 and 20. For example, a request
                // carrying only chaves returns the first 20 matching records.
                List<ralmelio.entities.GrupoUsuario> lst = item.GetAll(chaves,filtro,sortExpression,skip??0,take??20);
                response.Data = lst;
                response.Status = JsonResponseStatus.Êxito;
                // The count is formatted with N0 and the time with N2. For example, 1234 records
                // taking 0.5 s give "1,234 registro(s) 0.50 segundos." under an English culture.
                response.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lst.Count, (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para Count
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Count(string chaves,GrupoUsuario filtro)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                var item = new biz.GrupoUsuario();
                // Uses the same chaves and filtro as GetAll but takes no paging arguments, so it
                // reports the total matching records, not the size of one page.
                response.Data = item.Count(chaves,filtro);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para Save
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(GrupoUsuario item)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                // The check runs inside the try block, so a non-administrator receives a JSON
                // failure with "Acesso negado." instead of a redirect. This fits a caller that
                // expects JSON.
                if (!biz.Security.DefaultCredentials.IsAdministrador(this.User.GetCredentials()))
                    throw new UnauthorizedAccessException("Acesso negado.");

                var bizAcao = new biz.GrupoUsuario();
                // Whatever Save returns is sent back to the client as Data.
                response.Data = bizAcao.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para Delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;

                if (!biz.Security.DefaultCredentials.IsAdministrador(this.User.GetCredentials()))
                    throw new UnauthorizedAccessException("Acesso negado.");

                var item = new biz.GrupoUsuario();
                // Delete's result is not used, so a successful response carries only the status
                // and timing, with Data left unset.
                item.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para PrepareNew
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;
                // Here the business object receives the current user's credentials before
                // PrepareNew runs. Get, GetAll, Count, Save and Delete in this controller do not
                // set them.
                response.Data = new biz.GrupoUsuario() { Credentials = this.User.GetCredentials() }.PrepareNew();
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para Prepare
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Prepare(GrupoUsuario item)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;
                // The item posted by the client is passed to Prepare, and the prepared result is
                // returned as Data.
                response.Data = new biz.GrupoUsuario() { Credentials = this.User.GetCredentials() }.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para PrepareNewMembro
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PrepareNewMembro(GrupoUsuario item,Usuario usuario)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;
                // The group and the user both come from the request and are handed to the business
                // object's Membro member, whose PrepareNew result becomes Data.
                response.Data = new biz.GrupoUsuario() { Credentials = this.User.GetCredentials() }.Membro.PrepareNew(item,usuario);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        /// <summary>
        /// Métdo POST para PrepareNewPermissao
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PrepareNewPermissao(GrupoUsuario item,Permissao permissao)
        {
            JsonResponse response = new JsonResponse();
            try
            {
                DateTime dt = DateTime.Now;
                // Mirrors PrepareNewMembro, but the posted permission goes to the Permissao member
                // instead of a user going to Membro.
                response.Data = new biz.GrupoUsuario() { Credentials = this.User.GetCredentials() }.Permissao.PrepareNew(item,permissao);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var ret = response.JsonSerialize();
            return new ContentResult { Content = ret, ContentType = "application/json" };
        }

        // FIM Métodos para chamada AJAX do javascript
    }
}
