// Stands in for Microsoft.Owin.Cors (with Microsoft.AspNet.Cors' policy): UseCors(CorsOptions.AllowAll)
// answers preflight OPTIONS requests and adds the Access-Control-* headers to the others. AllowAll
// allows any origin, header and method, with credentials, so the caller's origin is echoed.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public static readonly CorsOptions AllowAll = new CorsOptions();
    }

    internal sealed class CorsMiddleware : Middleware
    {
        public override Task<bool> InvokeAsync(OwinContext context)
        {
            var request = context.Http.Request;
            var response = context.Http.Response;
            var origin = request.Headers["Origin"];
            if (string.IsNullOrEmpty(origin))
                return Task.FromResult(false);

            response.AppendHeader("Access-Control-Allow-Origin", origin);
            response.AppendHeader("Access-Control-Allow-Credentials", "true");

            var method = request.Headers["Access-Control-Request-Method"];
            if (!string.Equals(request.HttpMethod, "OPTIONS", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(method))
                return Task.FromResult(false);

            // Preflight: answered here, the request goes no further.
            response.AppendHeader("Access-Control-Allow-Methods", method);
            var headers = request.Headers["Access-Control-Request-Headers"];
            if (!string.IsNullOrEmpty(headers))
                response.AppendHeader("Access-Control-Allow-Headers", headers);
            response.StatusCode = 200;
            return Task.FromResult(true);
        }
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(new CorsMiddleware());
        }
    }
}
