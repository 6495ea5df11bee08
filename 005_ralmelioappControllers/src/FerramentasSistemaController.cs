/*
 * Serves a single partial view of system tools and redirects to Home's AccessDenied action when
 * the signed-in user's credentials fail the IsSistema check.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.biz;
using static ralmelio.biz.Security;
using Newtonsoft.Json;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class FerramentasSistemaController : Controller
    {
        public ActionResult Index()
        {
            var us = this.User.GetCredentials();
            if (!DefaultCredentials.IsSistema(us))
                return RedirectToAction("AccessDenied", "Home");

            return PartialView();
        }

    }
}
