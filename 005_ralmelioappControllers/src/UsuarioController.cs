/*
 * Handles user records for authenticated callers. It layers administrator checks over the same
 * JSON envelope pattern used for other entities: each POST action creates its own JsonResponse and
 * biz.Usuario, runs the business call inside try, and on success records Êxito and the elapsed
 * seconds. The Add and Edit views redirect non-administrators to Home/AccessDenied. Save and
 * Delete throw UnauthorizedAccessException inside try, so a refused request comes back as a Falha
 * JSON response with "Acesso negado.", not as an HTTP error. Update allows either the user named
 * by id or an administrator. The Prepare actions copy the caller's credentials onto the business
 * object before calling it.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;

using ralmelio.app.Helper;

using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// [Authorize] only requires an authenticated user; administrator rights are checked separately
    /// inside the individual actions.
    /// </summary>
    [Authorize]
    public class UsuarioController : Controller
    {
        /// <summary>
        /// Index and Detail carry no role check, so any authenticated user gets these partial
        /// views.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        /// <summary>
        /// For callers who are not administrators, Add returns a redirect to the AccessDenied
        /// action of HomeController instead of the partial view.
        /// </summary>
        public ActionResult Add()
        {
            // Only when DefaultCredentials.IsAdministrador returns false for the value from
            // User.GetCredentials() does the action redirect; otherwise it falls through to
            // PartialView.
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }

        /// <summary>
        /// Edit applies the same administrator gate as Add, so a non-administrator is sent to
        /// Home/AccessDenied rather than the edit view.
        /// </summary>
        public ActionResult Edit()
        {
            if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }

        /// <summary>
        /// Reads one user by id with no role check and returns whatever biz.Get yields, timed to
        /// two decimals in Message.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.Usuario();
                jres.Data = biz.Get(id);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Here the filter is an entities.Usuario bound from the request fields, not the bool ativo
        /// used by the other controllers. Skip and take still default to 0 and 20, so skip=20 with
        /// no take is passed on as skip 20, take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, entities.Usuario filtro, string sortExpression, int? skip, int? take)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.Usuario();
                var lst = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                jres.Data = lst;
                jres.Status = JsonResponseStatus.Êxito;
                // With 5 users returned in 0.03 s the message reads "5 registro(s) 0.03
                // segundos.", with separators from the current culture.
                jres.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lst.Count, (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts users with the same chaves and Usuario filter that GetAll takes, without paging,
        /// and returns the count in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, entities.Usuario filtro)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.Usuario();
                jres.Data = biz.Count(chaves, filtro);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends item straight to biz.Save with no Prepare step in this action. The result of Save
        /// becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities.Usuario item)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                // The check sits inside try, so a non-administrator gets a Falha response whose
                // Message is "Acesso negado." and the business layer is never reached. dt is set
                // first, but no elapsed time is reported on this path.
                if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                    throw new UnauthorizedAccessException("Acesso negado.");
                var biz = new biz.Usuario();
                jres.Data = biz.Save(item);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Deleting requires administrator credentials, tested exactly as in Save. A refused call
        /// returns Falha, and no record is touched.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                // The UnauthorizedAccessException thrown here is caught below like any other
                // exception, so the client sees it only through Status and Message.
                if (!ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                    throw new UnauthorizedAccessException("Acesso negado.");
                var biz = new biz.Usuario();
                biz.Delete(id);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Calls biz.SetSenha with id and s and sets no Data on success.
        /// </summary>
        [HttpPost]
        public ActionResult Update(Guid id, string s)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                // The action is allowed when id equals the caller's value from
                // User.GetCredentials() or the caller is an administrator. Because &&
                // short-circuits, IsAdministrador is called only when id differs from that value.
                if (id != User.GetCredentials() && !ralmelio.biz.Security.DefaultCredentials.IsAdministrador(User.GetCredentials()))
                    throw new UnauthorizedAccessException("Acesso negado.");
                var biz = new biz.Usuario();
                biz.SetSenha(id, s);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };

        }

        /// <summary>
        /// Asks the business layer for a new-user object and returns it in Data. Nothing is saved
        /// here.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                // The object initializer sets Credentials before PrepareNew is called, so the
                // business object already holds the caller's credentials when it builds the
                // result.
                var biz = new biz.Usuario
                {
                    Credentials = User.GetCredentials()
                };

                jres.Data = biz.PrepareNew();
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns biz.Prepare(item) as Data, so the client can see the prepared form of an item
        /// without saving it. Save itself does not go through this step.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(entities.Usuario item)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.Usuario
                {
                    Credentials = User.GetCredentials()
                };

                // Unlike Save, this call runs on a business object whose Credentials were set to
                // the caller's.
                jres.Data = biz.Prepare(item);

                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Builds a new membership object for the given user and user group through the Membro
        /// member of the business object, which also has the caller's Credentials, and returns it
        /// without saving.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewMembro(entities.Usuario item, entities.GrupoUsuario grupoUsuario)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.Usuario
                {
                    Credentials = User.GetCredentials()
                };

                jres.Data = biz.Membro.PrepareNew(item, grupoUsuario);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

    }
}
