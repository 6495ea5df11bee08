/*
 * Shows the list of members currently online to system-level users only: Index returns the partial
 * view and GetAll returns the list as JSON. Both first check the caller's credentials with
 * DefaultCredentials.IsSistema and redirect to Home/AccessDenied when the check fails. GetAll uses
 * the same JsonResponse pattern as EtiquetaController, with the record count and elapsed time in
 * the message.
 */
using ralmelio.app.Helper;

using ralmelio.app.Model;
using static ralmelio.biz.Security;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class MembrosOnlineController : Controller
    {
        // GET: MembrosOnline
        public ActionResult Index()
        {
            if (!DefaultCredentials.IsSistema(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }
        [HttpPost]
        public ActionResult GetAll()
        {
            // The check runs outside the try, so a denied POST gets a redirect rather than a JSON
            // body, and an exception thrown by the check is not turned into a Falha response.
            if (!DefaultCredentials.IsSistema(User.GetCredentials()))
                return RedirectToAction("AccessDenied", "Home");

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                List<MembroOnline> items = Application.MembroOnline.All;
                response.Data = items;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }
    }
}
