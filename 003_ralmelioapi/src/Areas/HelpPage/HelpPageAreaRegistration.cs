/*
 * Registers the help page MVC area: Help/{action}/{apiId} goes to HelpController, defaulting to
 * Index with an optional apiId, and then help page samples are configured.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace ralmelio.api.Areas.HelpPage
{
    public class HelpPageAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "HelpPage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "HelpPage_Default",
                "Help/{action}/{apiId}",
                new { controller = "Help", action = "Index", apiId = UrlParameter.Optional });

            // Samples are set on the same global configuration that HelpController reads by
            // default.
            HelpPageConfig.Register(GlobalConfiguration.Configuration);
        }
    }
}
