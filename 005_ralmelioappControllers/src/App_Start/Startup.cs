using Microsoft.Owin;
using Microsoft.Owin.Security.Cookies;
using Owin;

[assembly: OwinStartup(typeof(ralmelio.app.App_Start.Startup))]

namespace ralmelio.app.App_Start
{
    /// <summary>
    /// Autenticação por cookie: Security/SignIn entra com uma identidade do tipo "ApplicationCookie"
    /// e Security/SignOut sai dela.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.UseCookieAuthentication(new CookieAuthenticationOptions
            {
                AuthenticationType = "ApplicationCookie",
                LoginPath = new PathString("/Security/Login")
            });
        }
    }
}
