/*
 * Builds the OWIN pipeline at startup: the OAuth server issuing tokens at /token and bearer-token
 * authentication come first, then CORS for all origins, then Web API using the settings from
 * WebApiConfig.
 */
using ralmelio.api.Models.Security;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Security.OAuth;
using Owin;
using System;
using System.Web.Http;
using System.Web.Http.Description;

namespace ralmelio.api
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            HttpConfiguration config = new HttpConfiguration();

            ConfigureOAuth(app);

            WebApiConfig.Register(config);
            // OWIN runs middleware in registration order, so CORS must be added before UseWebApi
            // for API responses to pass through it.
            app.UseCors(CorsOptions.AllowAll);
            app.UseWebApi(config);
            // The help area reads the global configuration: its explorer lists this one's actions.
            config.EnsureInitialized();
            GlobalConfiguration.Configuration.Services.Replace(typeof(IApiExplorer), new ApiExplorer(config));


        }

        public void ConfigureOAuth(IAppBuilder app) {

            // With AllowInsecureHttp false, the token endpoint rejects requests that do not arrive
            // over HTTPS.
            OAuthAuthorizationServerOptions OAuthServerOptions = new OAuthAuthorizationServerOptions() {
                AllowInsecureHttp = false,
                //Path para permitir a geração do token de acesso
                TokenEndpointPath = new PathString("/token"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(1000),
                Provider = new SimpleAuthorizationServerProvider()
            };

            // Token Generation
            app.UseOAuthAuthorizationServer(OAuthServerOptions);

            // Default options validate bearer tokens issued by the authorization server registered
            // above.
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());
        }
    }
}
