/*
 * MVC controller that renders the help page: Index lists the API descriptions known to the Web API
 * explorer, and Api shows one action looked up by its apiId.
 */
using System.Web.Http;
using System.Web.Mvc;
using ralmelio.api.Areas.HelpPage.ModelDescriptions;

namespace ralmelio.api.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The controller that will handle requests for the help page.
    /// </summary>
    public class HelpController : Controller
    {
        /// <summary>
        /// The parameterless constructor binds to the global Web API configuration, so the help
        /// page describes the APIs registered there.
        /// </summary>
        public HelpController()
            : this(GlobalConfiguration.Configuration)
        {
        }

        public HelpController(HttpConfiguration config)
        {
            Configuration = config;
        }

        public HttpConfiguration Configuration { get; private set; }

        public ActionResult Index()
        {
            ViewBag.DocumentationProvider = Configuration.Services.GetDocumentationProvider();
            return View(Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            // An empty apiId and a lookup that returns null both end in the Error view.
            if (!string.IsNullOrEmpty(apiId))
            {
                HelpPageApiModel apiModel = Configuration.GetHelpPageApiModel(apiId);
                if (apiModel != null)
                {
                    return View(apiModel);
                }
            }

            return View("Error");
        }
    }
}
