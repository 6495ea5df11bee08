// Stands in for Microsoft.Owin's IOwinContext/IOwinResponse/IHeaderDictionary and for
// Microsoft.Owin.Host.SystemWeb's HttpContextBase.GetOwinContext(): the per-request context over
// System.Web's HttpContext (kept in HttpContext.Items), with the sign-in manager of the pipeline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IOwinResponse Response { get; }
        IAuthenticationManager Authentication { get; }
    }

    public interface IOwinResponse
    {
        IHeaderDictionary Headers { get; }
    }

    public interface IHeaderDictionary : IDictionary<string, string[]> { }

    internal sealed class HeaderDictionary : Dictionary<string, string[]>, IHeaderDictionary
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    internal sealed class OwinContext : IOwinContext, IOwinResponse
    {
        const string ItemKey = "owin.Context";

        OwinContext(HttpContextBase http)
        {
            Http = http;
            Headers = new HeaderDictionary();
            Authentication = new AuthenticationManager(this);
        }

        public HttpContextBase Http { get; private set; }
        public AppBuilder Pipeline { get { return Host.SystemWeb.OwinHttpModule.Pipeline; } }
        public IOwinResponse Response { get { return this; } }
        public IHeaderDictionary Headers { get; private set; }
        public IAuthenticationManager Authentication { get; private set; }

        public static OwinContext Get(HttpContextBase http)
        {
            var context = http.Items[ItemKey] as OwinContext;
            if (context == null)
                http.Items[ItemKey] = context = new OwinContext(http);
            return context;
        }

        /// <summary>The request came over TLS, directly or through nginx (fastcgi_param HTTPS on).</summary>
        public bool IsHttps
        {
            get
            {
                var request = Http.Request;
                return request.IsSecureConnection
                    || string.Equals(request.ServerVariables["HTTPS"], "on", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>The request path below the application, e.g. "/token".</summary>
        public PathString Path
        {
            get
            {
                var path = Http.Request.AppRelativeCurrentExecutionFilePath ?? "~/";
                return new PathString(path.Substring(1) + Http.Request.PathInfo);
            }
        }

        public void SetUser(ClaimsIdentity identity)
        {
            IPrincipal principal = new ClaimsPrincipal(identity);
            Http.User = principal;
            Thread.CurrentPrincipal = principal;
        }

        /// <summary>Writes the headers set through Response.Headers into System.Web's response; a name that is
        /// not an HTTP token (e.g. one written with non-ASCII dashes) cannot be sent and is left out.</summary>
        public void FlushHeaders()
        {
            foreach (var header in Headers)
                if (header.Key.Length > 0 && header.Key.All(c => c > ' ' && c < 127 && "()<>@,;:\\\"/[]?={}".IndexOf(c) < 0))
                    Http.Response.AppendHeader(header.Key, string.Join(",", header.Value));
            Headers.Clear();
        }
    }
}

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            return OwinContext.Get(context);
        }
    }
}
