/*
 * Serves the ConfigOperacao partial view with no model, to authenticated users only.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ConfigOperacaoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
