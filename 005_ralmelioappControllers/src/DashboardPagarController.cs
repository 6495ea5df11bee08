/*
 * Returns the Index partial view to authenticated users; the controller defines no other actions.
 */
using System;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;
using ralmelio.app.Helper;


namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DashboardPagarController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
