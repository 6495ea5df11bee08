/*
 * Serves the PainelTerceiro partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class PainelTerceiroController : Controller
    {
        // GET: PainelTerceiro
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
