/*
 * Configures the Web API JSON formatter and routes; Startup calls this before passing the
 * configuration to UseWebApi.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Web.Http;

namespace ralmelio.api {
    public static class WebApiConfig {
        public static void Register(HttpConfiguration config) {
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new SELROZOContractResolver();
            // Dates are converted to the server's local time zone when read and written.
            config.Formatters.JsonFormatter.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
            config.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.None;
            config.Formatters.JsonFormatter.SerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            // Properties holding their type's default (0, false, null) are omitted, so clients
            // must read a missing member as its default.
            config.Formatters.JsonFormatter.SerializerSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;


            // Rotas Web Api
            config.MapHttpAttributeRoutes();

            // Fallback route for controllers without attribute routes, e.g. api/orders/list/5
            // gives controller orders, action list, id 5; id may be omitted.
            config.Routes.MapHttpRoute(
                 name: "DefaultApi",
                 routeTemplate: "api/{controller}/{action}/{id}",
                 defaults: new { id = RouteParameter.Optional }
            );




        }
    }
}
