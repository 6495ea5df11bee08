/*
 * Returns a partial view to signed-in users from its single Index action.
 */
using System.Web.Mvc;
using System.Web.Security;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class PainelFranchiseController : Controller
    {
        // GET: PainelFranchise
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
