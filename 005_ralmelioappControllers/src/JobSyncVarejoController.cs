/*
 * Serves the JobSyncVarejo partial view, with no model, to authenticated users only.
 */
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class JobSyncVarejoController : Controller
    {
        // GET: JobSyncVarejo
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
