/*
 * Returns the Index partial view, without a layout, only to requests that pass MVC authentication.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;

using ralmelio.app.Helper;

using ralmelio.biz;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class HomeAtacadoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
