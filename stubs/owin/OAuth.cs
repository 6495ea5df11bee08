// Stands in for Microsoft.Owin.Security.OAuth: the authorization server's token endpoint (password
// grant, calling the site's OAuthAuthorizationServerProvider) and bearer authentication of the
// tokens it issues.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Microsoft.Owin.Security.Provider;
using Newtonsoft.Json;

namespace Microsoft.Owin.Security.Provider
{
    public abstract class BaseValidatingContext<TOptions>
    {
        protected BaseValidatingContext(IOwinContext context, TOptions options)
        {
            OwinContext = context;
            Options = options;
        }

        public IOwinContext OwinContext { get; private set; }
        public TOptions Options { get; private set; }

        internal bool IsValidated { get; private set; }
        internal string Error { get; private set; }
        internal string ErrorDescription { get; private set; }
        internal bool HasError { get { return Error != null; } }

        public virtual bool Validated()
        {
            IsValidated = true;
            Error = null;
            return true;
        }

        public void SetError(string error, string errorDescription)
        {
            Error = error;
            ErrorDescription = errorDescription;
            IsValidated = false;
        }
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public OAuthAuthorizationServerOptions()
        {
            AuthenticationType = "Bearer";
            AccessTokenExpireTimeSpan = TimeSpan.FromMinutes(20);
            Provider = new OAuthAuthorizationServerProvider();
        }

        public string AuthenticationType { get; set; }
        public PathString TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; }
        public bool AllowInsecureHttp { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
    }

    public class OAuthBearerAuthenticationOptions
    {
    }

    /// <summary>The provider a site overrides; by default no client and no credentials are accepted.</summary>
    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            return Task.FromResult(0);
        }

        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            return Task.FromResult(0);
        }
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext<OAuthAuthorizationServerOptions>
    {
        internal OAuthValidateClientAuthenticationContext(IOwinContext context, OAuthAuthorizationServerOptions options) : base(context, options) { }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingContext<OAuthAuthorizationServerOptions>
    {
        internal OAuthGrantResourceOwnerCredentialsContext(IOwinContext context, OAuthAuthorizationServerOptions options, string userName, string password)
            : base(context, options)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        internal ClaimsIdentity Identity { get; private set; }

        public bool Validated(ClaimsIdentity identity)
        {
            Identity = identity;
            return Validated();
        }
    }

    /// <summary>POST TokenEndpointPath with grant_type=password&amp;username=..&amp;password=..: answers the bearer token as JSON.</summary>
    internal sealed class OAuthAuthorizationServerMiddleware : Middleware
    {
        internal const string Purpose = "Access_Token";
        readonly OAuthAuthorizationServerOptions options;

        public OAuthAuthorizationServerMiddleware(OAuthAuthorizationServerOptions options) { this.options = options; }

        public override async Task<bool> InvokeAsync(OwinContext context)
        {
            var request = context.Http.Request;
            if (!options.TokenEndpointPath.HasValue || context.Path != options.TokenEndpointPath
                || !string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
                return false;
            // Over plain http the authorization server does not answer, unless the site allows it.
            if (!options.AllowInsecureHttp && !context.IsHttps)
                return false;

            var form = request.Form;
            var client = new OAuthValidateClientAuthenticationContext(context, options);
            await options.Provider.ValidateClientAuthentication(client);
            if (!client.IsValidated)
                return Error(context, client.Error ?? "invalid_client", client.ErrorDescription);

            // Only the password grant is answered here, and every other grant type gets
            // unsupported_grant_type. Katana's server also accepts grants such as
            // client_credentials and refresh_token.
            if (!string.Equals(form["grant_type"], "password", StringComparison.Ordinal))
                return Error(context, "unsupported_grant_type", null);

            var grant = new OAuthGrantResourceOwnerCredentialsContext(context, options, form["username"], form["password"]);
            await options.Provider.GrantResourceOwnerCredentials(grant);
            if (!grant.IsValidated || grant.Identity == null)
                return Error(context, grant.Error ?? "invalid_grant", grant.ErrorDescription);

            var now = DateTime.UtcNow;
            var ticket = new Ticket { Identity = grant.Identity, IssuedUtc = now, ExpiresUtc = now + options.AccessTokenExpireTimeSpan };
            return Write(context, 200, new Dictionary<string, object>
            {
                { "access_token", ticket.Protect(Purpose) },
                { "token_type", "bearer" },
                { "expires_in", (long)options.AccessTokenExpireTimeSpan.TotalSeconds }
            });
        }

        static bool Error(OwinContext context, string error, string description)
        {
            var body = new Dictionary<string, object> { { "error", error } };
            if (description != null)
                body.Add("error_description", description);
            return Write(context, 400, body);
        }

        static bool Write(OwinContext context, int status, Dictionary<string, object> body)
        {
            var response = context.Http.Response;
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentEncoding = Encoding.UTF8;
            response.AppendHeader("Cache-Control", "no-cache");
            response.AppendHeader("Pragma", "no-cache");
            response.AppendHeader("Expires", "-1");
            context.FlushHeaders();
            response.Write(JsonConvert.SerializeObject(body));
            return true;
        }
    }

    /// <summary>Authorization: Bearer &lt;token&gt; issued by the server above, until it expires, becomes HttpContext.User.</summary>
    internal sealed class OAuthBearerAuthenticationMiddleware : Middleware
    {
        public override Task<bool> InvokeAsync(OwinContext context)
        {
            var header = context.Http.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                var ticket = Ticket.Unprotect(header.Substring(7).Trim(), OAuthAuthorizationServerMiddleware.Purpose);
                if (ticket != null)
                    context.SetUser(ticket.Identity);
            }
            return Task.FromResult(false);
        }
    }
}

namespace Owin
{
    public static class OAuthAuthorizationServerExtensions
    {
        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            return app.Use(new OAuthAuthorizationServerMiddleware(options));
        }
    }

    public static class OAuthBearerAuthenticationExtensions
    {
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            // The options are ignored. Unlike Katana, this stub takes no provider or token format
            // from them and only reads tokens made by the server middleware above.
            return app.Use(new OAuthBearerAuthenticationMiddleware());
        }
    }
}
