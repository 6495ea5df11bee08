/*
 * Serves the four retail-client screens as partial views. Each is rendered from the view named
 * after its action, with no layout, and only for authenticated users.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;
using ralmelio.analytics;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ClienteVarejoController : Controller
    {
        public ActionResult Index() { return PartialView(); }
        public ActionResult Detail() { return PartialView(); }
        public ActionResult Add() { return PartialView(); }
        public ActionResult Edit() { return PartialView(); }
    }
}
