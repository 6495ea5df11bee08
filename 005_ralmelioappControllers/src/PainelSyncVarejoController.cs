/*
 * Serves the PainelSyncVarejo partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class PainelSyncVarejoController : Controller
    {
        // GET: PainelSyncVarejo
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
