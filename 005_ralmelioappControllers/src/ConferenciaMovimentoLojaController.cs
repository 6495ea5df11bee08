/*
 * Returns the Index partial view to authenticated users; the controller defines no other actions
 * or data endpoints.
 */
using System;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class ConferenciaMovimentoLojaController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
