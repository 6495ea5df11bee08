/*
 * Returns a partial view to authenticated users through its one Index action.
 */
using System.Web.Mvc;
using System.Web.Security;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class PainelSyncFranchisingController : Controller
    {
        // GET: PainelSyncFranchising
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
