/*
 * Serves the DashboardReceber partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DashboardReceberController : Controller
    {
        // GET: DashboardReceber
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
