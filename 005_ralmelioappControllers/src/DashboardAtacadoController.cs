/*
 * Returns the Index partial view without a layout, only to authenticated users.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DashboardAtacadoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
