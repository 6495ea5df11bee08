/*
 * Serves the DashboardGerencial partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DashboardGerencialController : Controller
    {
        // GET: DashboardGerencial
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
