// Stands in for Microsoft.Owin.Security.Cookies: UseCookieAuthentication. SignIn writes the identity
// as a protected cookie ".AspNet.<AuthenticationType>", later requests read it back into
// HttpContext.User, SignOut expires it, and a 401 answer to a page request becomes a redirect to
// LoginPath?ReturnUrl=... (Ajax requests keep their 401).
using System;
using System.Security.Claims;
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        public CookieAuthenticationOptions()
        {
            AuthenticationType = "Cookies";
            ExpireTimeSpan = TimeSpan.FromDays(14);
            SlidingExpiration = true;
        }

        public string AuthenticationType { get; set; }
        public PathString LoginPath { get; set; }
        public TimeSpan ExpireTimeSpan { get; set; }
        public bool SlidingExpiration { get; set; }
    }

    internal sealed class CookieAuthenticationMiddleware : Middleware
    {
        const string Purpose = "Cookies";

        public CookieAuthenticationMiddleware(CookieAuthenticationOptions options) { Options = options; }

        public CookieAuthenticationOptions Options { get; private set; }
        string CookieName { get { return ".AspNet." + Options.AuthenticationType; } }

        public override System.Threading.Tasks.Task<bool> InvokeAsync(OwinContext context)
        {
            var cookie = context.Http.Request.Cookies[CookieName];
            var ticket = cookie == null || string.IsNullOrEmpty(cookie.Value) ? null : Ticket.Unprotect(cookie.Value, Purpose);
            if (ticket != null)
            {
                context.SetUser(ticket.Identity);
                // Sliding expiration: past half of its life the cookie is issued again.
                var now = DateTime.UtcNow;
                if (Options.SlidingExpiration && now - ticket.IssuedUtc > ticket.ExpiresUtc - now)
                    Write(context, ticket.Identity, ticket.IsPersistent);
            }
            return System.Threading.Tasks.Task.FromResult(false);
        }

        public void SignIn(OwinContext context, ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Write(context, identity, properties.IsPersistent);
        }

        public void SignOut(OwinContext context)
        {
            context.Http.Response.Cookies.Add(new HttpCookie(CookieName, "") { Path = "/", HttpOnly = true, Expires = new DateTime(1970, 1, 1) });
        }

        void Write(OwinContext context, ClaimsIdentity identity, bool isPersistent)
        {
            var now = DateTime.UtcNow;
            var ticket = new Ticket { Identity = identity, IssuedUtc = now, ExpiresUtc = now + Options.ExpireTimeSpan, IsPersistent = isPersistent };
            var cookie = new HttpCookie(CookieName, ticket.Protect(Purpose)) { Path = "/", HttpOnly = true, Secure = context.IsHttps };
            if (isPersistent)
                cookie.Expires = ticket.ExpiresUtc.ToLocalTime();
            context.Http.Response.Cookies.Add(cookie);
        }

        public override void OnEndRequest(OwinContext context)
        {
            var http = context.Http;
            // Ajax requests keep their 401 here without the X-Responded-JSON header that Katana's
            // cookie middleware adds for them.
            if (http.Response.StatusCode != 401 || !Options.LoginPath.HasValue
                || string.Equals(http.Request.Headers["X-Requested-With"], "XMLHttpRequest", StringComparison.OrdinalIgnoreCase))
                return;
            var login = VirtualPathUtility.ToAbsolute("~" + Options.LoginPath.Value);
            http.Response.StatusCode = 302;
            http.Response.RedirectLocation = login + "?ReturnUrl=" + HttpUtility.UrlEncode(http.Request.RawUrl);
        }
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            return app.Use(new CookieAuthenticationMiddleware(options));
        }
    }
}
