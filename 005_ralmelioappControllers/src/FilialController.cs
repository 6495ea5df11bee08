/*
 * Returns the Index, Detail, Add and Edit partial views by action name, without a layout; none
 * takes arguments, and [Authorize] admits only authenticated users.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class FilialController : Controller
    {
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
    }
}
