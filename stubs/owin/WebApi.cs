// Stands in for System.Web.Http.Owin (Microsoft.AspNet.WebApi.Owin): UseWebApi(config) hands each
// request to an HttpServer over that configuration, as an HttpRequestMessage carrying the request's
// user, and writes the answer back into System.Web's response. A request no Web API route matches
// goes on through System.Web (MVC routes and the rest).
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            return app.Use(new WebApiMiddleware(configuration));
        }
    }

    internal sealed class WebApiMiddleware : Middleware
    {
        readonly HttpConfiguration configuration;
        readonly HttpMessageInvoker invoker;

        public WebApiMiddleware(HttpConfiguration configuration)
        {
            this.configuration = configuration;
            invoker = new HttpMessageInvoker(new HttpServer(configuration), true);
        }

        public override async Task<bool> InvokeAsync(OwinContext context)
        {
            var http = context.Http;
            var request = new HttpRequestMessage(new HttpMethod(http.Request.HttpMethod), http.Request.Url);
            request.Content = new StreamContent(http.Request.InputStream);
            foreach (string name in http.Request.Headers)
            {
                var values = http.Request.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                    request.Content.Headers.TryAddWithoutValidation(name, values);
            }
            request.Properties["MS_HttpContext"] = http;
            request.SetRequestContext(new HttpRequestContext
            {
                Configuration = configuration,
                Principal = http.User,
                VirtualPathRoot = http.Request.ApplicationPath,
                Url = new UrlHelper(request),
                IsLocal = http.Request.IsLocal,
                IncludeErrorDetail = configuration.IncludeErrorDetailPolicy == IncludeErrorDetailPolicy.Always
                    || (configuration.IncludeErrorDetailPolicy != IncludeErrorDetailPolicy.Never && http.Request.IsLocal)
            });

            // The request itself is not disposed: that would close System.Web's InputStream, which
            // MVC still reads when no Web API route matched.
            var response = await invoker.SendAsync(request, CancellationToken.None);
            request.DisposeRequestResources();
            object noRoute;
            if (response.StatusCode == HttpStatusCode.NotFound && request.Properties.TryGetValue(HttpPropertyKeys.NoRouteMatched, out noRoute))
            {
                response.Dispose();
                return false;
            }

            using (response)
            {
                var output = http.Response;
                output.StatusCode = (int)response.StatusCode;
                if (response.ReasonPhrase != null)
                    output.StatusDescription = response.ReasonPhrase;
                foreach (var header in response.Headers)
                    if (!string.Equals(header.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                        output.AppendHeader(header.Key, string.Join(",", header.Value));
                if (response.Content != null)
                {
                    foreach (var header in response.Content.Headers)
                        if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            output.ContentType = string.Join(",", header.Value);
                        else if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                            output.AppendHeader(header.Key, string.Join(",", header.Value));
                    await response.Content.CopyToAsync(output.OutputStream);
                }
            }
            return true;
        }
    }
}
