/*
 * MVC controller serving the home page view with its title set.
 */
using System.Web.Mvc;

namespace ralmelio.api.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
