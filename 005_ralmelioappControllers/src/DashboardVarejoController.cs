/*
 * Serves the DashboardVarejo partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DashboardVarejoController : Controller
    {
        // GET: DashboardVarejo
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
