/*
 * Serves the shell pages: Index needs a signed-in user because of the class-level Authorize, while
 * the error, about and Angular pages are open to anonymous callers.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ralmelio.app;
using ralmelio.app.App_Start;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        [AllowAnonymous]
        public ActionResult FileNotFound()
        {
            return PartialView();
        }

        [AllowAnonymous]
        public ActionResult AccessDenied()
        {
            return PartialView();
        }

        [AllowAnonymous]
        public ActionResult About()
        {
            return PartialView();
        }

        [AllowAnonymous]
        public ActionResult Angular()
        {
            // Angular is the only action that returns a full View rather than a PartialView.
            return View();
        }

    }
}
