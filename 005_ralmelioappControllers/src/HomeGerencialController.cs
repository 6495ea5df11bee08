/*
 * Gives authenticated users one partial view, through Index, and has no data actions.
 */
using System.Web.Mvc;
using System;
using System.Web;
using ralmelio.biz;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    [Authorize()]
    public class HomeGerencialController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
