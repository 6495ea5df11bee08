/*
 * Returns partial views for the ParcelaCartaoReceber screens and has no JSON actions. Every action
 * needs an authenticated user and renders the view named after it, with no model.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ParcelaCartaoReceberController : Controller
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
