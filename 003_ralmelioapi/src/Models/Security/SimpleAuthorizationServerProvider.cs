/*
 * OWIN OAuth provider for the resource owner password flow: every client is accepted, and a token
 * request succeeds only when the business Security layer authenticates the user name and password,
 * yielding an identity with the user's ID and name.
 */
using System;
using Microsoft.Owin.Security.OAuth;
using System.Security.Claims;
using System.Threading.Tasks;
using ralmelio.biz;
using ralmelio.entities;


namespace ralmelio.api.Models.Security
{
    public class SimpleAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        public override async Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            // Validated is called with no client ID or secret check, so every client passes this
            // step.
            await Task.Run(() => context.Validated());


        }

        public override async Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            try
            {
                // Lets browsers on any origin read the token response.
                context.OwinContext.Response.Headers.Add("Access-Control-Allow-Origin", new[] { "*" });

                var biz = new ralmelio.biz.Security();
                var usuario = await Task.Run(() => biz.Authenticate(context.UserName, context.Password));

                if (usuario == null)
                {
                    // A null user means the credentials were rejected; invalid_grant is the OAuth
                    // error code sent to the client.
                    context.SetError("invalid_grant", "Não foi possível checar as suas credenciais.");
                    return;
                }

                var identity = new ClaimsIdentity(context.Options.AuthenticationType);
                identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, usuario.ID.ToString()));
                identity.AddClaim(new Claim(ClaimTypes.Name, usuario.Nome));

                context.Validated(identity);

            }
            catch (Exception e)
            {
                // Any exception, including one from Authenticate, is reported as invalid_grant
                // with the exception message.
                context.SetError("invalid_grant", e.Message);
            }
        }


    }

}
