/*
 * Serves the TituloPagar screens as partial views with no model attached. Unlike SaidaController
 * it has no JSON actions, and Authorize makes every action require a signed-in user.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class TituloPagarController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }        
    }
}
