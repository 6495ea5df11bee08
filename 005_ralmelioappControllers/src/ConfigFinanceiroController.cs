/*
 * Serves the ConfigFinanceiro partial view with no model, to authenticated users only.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ConfigFinanceiroController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
