/*
 * Renders the control-panel partial view for authenticated administrators only and redirects any
 * other signed-in user to Home/AccessDenied.
 */
using System;
using System.Web.Mvc;
using ralmelio.app.Helper;
using static ralmelio.biz.Security;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class PainelControleController : Controller
    {
        public ActionResult Index()
        {
            if (!DefaultCredentials.IsAdministrador(User.GetCredentials()))
            {
                return RedirectToAction("AccessDenied", "Home");
            }

            return PartialView();
        }
    }
}
