/*
 * Serves the four individual-supplier screens as partial views. Each is rendered from the view
 * named after its action, without a layout, and only for authenticated users.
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
    public class FornecedorPessoaFisicaController : Controller
    {
        public ActionResult Index() { return PartialView(); }
        public ActionResult Detail() { return PartialView(); }
        public ActionResult Add() { return PartialView(); }
        public ActionResult Edit() { return PartialView(); }
    }
}
