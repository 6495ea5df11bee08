/*
 * Serves the JobTerceiro partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class JobTerceiroController : Controller
    {
        // GET: JobTerceiro
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
