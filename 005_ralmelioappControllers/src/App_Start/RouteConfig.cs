using System.Web.Mvc;
using System.Web.Routing;

namespace ralmelio.app.App_Start
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // A página inicial é o shell da aplicação (Home/Angular); as telas e as ações JSON
            // seguem /{controller}/{action}/{id}.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Angular", id = UrlParameter.Optional }
            );
        }
    }
}
