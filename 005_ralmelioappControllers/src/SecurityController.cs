/*
 * Exposes login, logout, licence and permission checks as POST endpoints that always answer with
 * JSON. Each action builds a JsonResponse. On success it sets Data and Status; a catch block
 * instead sets Status, Message and Exception. The response is then serialized and returned as
 * application/json content, so a failure comes back as a status value rather than an HTTP error
 * page. SignIn checks the licence, authenticates through the business Security class, issues the
 * "ApplicationCookie" OWIN identity, stores the user in Session["usuario"] and registers it in
 * Application.MembroOnline. SignOut reads that same session key to log the exit and remove the
 * online entry. CheckLicenca keeps a passed check in Session["IndicaLicenciado"] and clears cookie
 * and session on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;
using Microsoft.Owin.Security;
using ralmelio.app.Helper;
using ralmelio.app;
using ralmelio.app.App_Start;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Anonymous access is allowed on the whole class so login and licence endpoints work before
    /// any cookie exists; the permission queries are therefore reachable too and rely on whatever
    /// GetCredentials yields for the caller.
    /// </summary>
    [AllowAnonymous]
    public class SecurityController : Controller
    {

        /// <summary>
        /// OWIN authentication manager of the current request, used to issue and clear the
        /// "ApplicationCookie" identity in SignIn, SignOut and CheckLicenca.
        /// </summary>
        public IAuthenticationManager Authentication
        {
            get { return HttpContext.GetOwinContext().Authentication; }
        }

        public ActionResult Login()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult SignIn(string login, string chaveAcesso, bool? manterConectado)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                Security objSecurity = new Security();
                // A LicenseWarningException from the licence check is swallowed so a
                // pending-licence warning does not block login; any other exception is rethrown to
                // the outer catches, which turn it into a status. The outer warning catch is
                // therefore only reached if a later call throws one.
                try
                {
                    // Valida a licença do produto
                    objSecurity.CheckLicenca();
                }
                catch (LicenseWarningException)
                {
                    // Pode existir aviso de licença pendente
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // A null result means the credentials were rejected; it becomes an
                // ApplicationException that the general catch reports as Falha with this message.
                var usuario = objSecurity.Authenticate(login, chaveAcesso);

                if (usuario == null)
                {
                    throw new ApplicationException("Não foi possível checar as suas credenciais.");
                }

                // The NameIdentifier claim carries the user ID as text and is what GetIdentityInfo
                // reads back. ClaimTypes.Name is set as the name claim type, so User.Identity.Name
                // returns usuario.Nome. "ApplicationCookie" is the same authentication type later
                // passed to SignOut, which is how those calls clear this identity.
                var identity = new ClaimsIdentity(new[] {
                        new Claim(ClaimTypes.NameIdentifier, usuario.ID.ToString() ), // Muito importante porque é com esta variável que recuperamos o ID do usuário logado
                        new Claim(ClaimTypes.Name, usuario.Nome),
                     }, "ApplicationCookie", ClaimTypes.Name, "http://schemas.microsoft.com/ws/2008/06/identity/claims/role");

                // With IsPersistent false the cookie lives only for the browser session. Because
                // the licence check runs before this line, a licence failure leaves the user
                // without a cookie.
                Authentication.SignIn(new AuthenticationProperties { IsPersistent = manterConectado ?? false }, new[] { identity });

                // SignOut reads this session entry back. MembroOnline.Add first removes any entry
                // with the same name, ignoring case, so logging in again replaces the entry
                // instead of duplicating it.
                Session["usuario"] = usuario;

                // Registro de membros Online
                Application.MembroOnline.Add(new Model.MembroOnline { SessionId = Session.SessionID, Usuario = usuario.Nome, LogOn = DateTime.Now });

                // Records the sign-in together with the request and the session ID in the audit
                // log.
                Audit.LogAcesso("SignIn '" + usuario?.Nome + "'", usuario, System.Web.HttpContext.Current.Request, this.Session.SessionID);

                // The authenticated user object itself is returned to the client as Data.
                jsonResponse.Data = usuario;
                jsonResponse.Status = JsonResponseStatus.Êxito;
            }
            catch (LicenseWarningException licWarning)
            {
                // Licence outcomes get their own statuses so the client can tell a warning
                // (AvisoLicenciamento, 1) from a blocking problem (LicenciamentoPendente, -2).
                jsonResponse.Status = JsonResponseStatus.AvisoLicenciamento;
                jsonResponse.Message = licWarning.Message;
                jsonResponse.Exception = licWarning;
            }
            catch (LicenseException lic)
            {
                jsonResponse.Status = JsonResponseStatus.LicenciamentoPendente;
                jsonResponse.Message = lic.Message;
                jsonResponse.Exception = lic;
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            // Serialized by the JsonResponse helper and returned as a raw ContentResult with an
            // explicit JSON content type.
            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult SignOut()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                // The cast yields null when the session has expired or never held a user; the
                // audit entry is still written, but the online-member removal is skipped.
                var usuario = (ralmelio.entities.Usuario)Session["usuario"];
                Audit.LogAcesso("SignOut '" + usuario?.Nome + "'", usuario, System.Web.HttpContext.Current.Request, this.Session.SessionID);

                if (usuario != null)
                    // Remove item LogOn
                    Application.MembroOnline.Remove(usuario.Nome);

                // Clears the authentication cookie and then abandons the session, which drops
                // Session["usuario"] and Session["IndicaLicenciado"] along with it.
                Authentication.SignOut("ApplicationCookie");
                HttpContext.Session.Abandon();

                jsonResponse.Data = null;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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

        /// <summary>
        /// Recupera as informações do usuário que está conectado na aplicação
        /// </summary>
        [HttpPost]
        public ActionResult GetIdentityInfo()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                // The user ID comes from the NameIdentifier claim written in SignIn, not from
                // Session, so this works as long as the cookie is valid. SingleOrDefault gives
                // null when the claim is absent and throws if there is more than one.
                var identity = (ClaimsIdentity)User.Identity;
                var usuarioId = identity?.Claims
                    .Where(c => c.Type == ClaimTypes.NameIdentifier)
                    .Select(c => c.Value)
                    .SingleOrDefault().ToGuid();

                // usuarioId is nullable; a null value is reported as Falha with the message below.
                if (usuarioId == null)
                    throw new ApplicationException("A credencial do acesso ao sistema não pôde ser encontrada.");

                // Loads the full user record from the business layer using the ID taken from the
                // claim.
                var usuario = new ralmelio.biz.Usuario();
                var usuarioResult = usuario.Get((Guid)usuarioId);

                jsonResponse.Data = usuarioResult;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult SessionAbandon()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                // Only the session is dropped here; the cookie stays, so the caller remains
                // authenticated but loses session data such as the cached licence flag.
                HttpContext.Session.Abandon();

                jsonResponse.Data = null;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult SaveLicenca(string licenca)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                Security objSecurity = new Security();

                // The licence string goes straight to the business layer; every exception,
                // licence-specific ones included, is reported as Falha.
                objSecurity.SaveLicenca(licenca);

                jsonResponse.Data = null;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult CheckLicenca()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                // A passed check is remembered for the session: once the flag is true, later calls
                // return Êxito without calling Security. A warning leaves the flag unset, so the
                // check runs again and the warning repeats on the next call.
                if (!Session["IndicaLicenciado"].ToBoolean())
                {
                    Security objSecurity = new Security();

                    objSecurity.CheckLicenca();

                    Session["IndicaLicenciado"] = true;
                }

                jsonResponse.Data = null;
                jsonResponse.Status = JsonResponseStatus.Êxito;
            }
            catch (LicenseWarningException licWarning)
            {
                jsonResponse.Status = JsonResponseStatus.AvisoLicenciamento;
                jsonResponse.Message = licWarning.Message;
                jsonResponse.Exception = licWarning;
            }
            catch (LicenseException lic)
            {
                jsonResponse.Status = JsonResponseStatus.LicenciamentoPendente;
                jsonResponse.Message = lic.Message;
                jsonResponse.Exception = lic;

                // A blocking licence error signs the user out and abandons the session, forcing a
                // new login; a warning does not.
                Authentication.SignOut("ApplicationCookie");
                HttpContext.Session.Abandon();
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

                // Any other failure during the check also signs the user out.
                Authentication.SignOut("ApplicationCookie");
                HttpContext.Session.Abandon();
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult RequestLicenca()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                Security objSecurity = new Security();

                // Data carries whatever RequestLicenca returns, for the client to use in obtaining
                // a licence.
                jsonResponse.Data = objSecurity.RequestLicenca();
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult GetPermiteObjeto(Guid? id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                // The caller's credentials are assigned to Security.Credentials and also passed as
                // the first argument; the nullable id is converted with ToGuid before the query.
                Security objSecurity = new Security() { Credentials = this.User.GetCredentials() };

                var permite = objSecurity.GetPermiteObjeto(this.User.GetCredentials(), id.ToGuid());
                // The permission result is returned as Data with Êxito; an error in the query
                // comes back as Falha.
                jsonResponse.Data = permite;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult GetPermiteClasse(Guid? id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                Security objSecurity = new Security() { Credentials = this.User.GetCredentials() };

                var permite = objSecurity.GetPermiteClasse(this.User.GetCredentials(), id.ToGuid());
                jsonResponse.Data = permite;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
        public ActionResult GetPermiteRota(string rota)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                Security objSecurity = new Security() { Credentials = this.User.GetCredentials() };

                var permite = objSecurity.GetPermiteRota(this.User.GetCredentials(), rota);
                jsonResponse.Data = permite;
                jsonResponse.Status = JsonResponseStatus.Êxito;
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
