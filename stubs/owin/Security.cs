// Stands in for Microsoft.Owin.Security: IAuthenticationManager (SignIn/SignOut),
// AuthenticationProperties, and the protected ticket format the cookie and bearer middleware share
// (claims + issue/expiry times, serialized and protected with System.Web's MachineKey.Protect, so a
// site's <machineKey> keeps tokens and cookies valid across restarts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Web.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.Owin.Security
{
    /// <summary>
    /// Only SignIn and SignOut exist here. Katana's interface also has User, AuthenticateAsync and
    /// Challenge.
    /// </summary>
    public interface IAuthenticationManager
    {
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
    }

    /// <summary>
    /// Only IsPersistent is kept. Katana's AuthenticationProperties also carries items such as
    /// RedirectUri and ExpiresUtc.
    /// </summary>
    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
    }

    /// <summary>Hands SignIn/SignOut to the cookie middleware of the same AuthenticationType; others are ignored.</summary>
    internal sealed class AuthenticationManager : IAuthenticationManager
    {
        readonly OwinContext context;

        public AuthenticationManager(OwinContext context) { this.context = context; }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            foreach (var identity in identities)
            {
                var cookie = Find(identity.AuthenticationType);
                if (cookie != null)
                    cookie.SignIn(context, identity, properties ?? new AuthenticationProperties());
            }
        }

        public void SignOut(params string[] authenticationTypes)
        {
            var pipeline = context.Pipeline;
            if (pipeline == null)
                return;
            foreach (var m in pipeline.Middleware.OfType<CookieAuthenticationMiddleware>())
                if (authenticationTypes.Length == 0 || authenticationTypes.Contains(m.Options.AuthenticationType, StringComparer.Ordinal))
                    m.SignOut(context);
        }

        CookieAuthenticationMiddleware Find(string authenticationType)
        {
            var pipeline = context.Pipeline;
            return pipeline == null ? null : pipeline.Find<CookieAuthenticationMiddleware>(m => string.Equals(m.Options.AuthenticationType, authenticationType, StringComparison.Ordinal));
        }
    }

    /// <summary>An identity with its validity, as carried in a bearer token or a sign-in cookie.</summary>
    internal sealed class Ticket
    {
        const int Version = 1;

        public ClaimsIdentity Identity;
        public DateTime IssuedUtc;
        public DateTime ExpiresUtc;
        public bool IsPersistent;

        public string Protect(string purpose)
        {
            using (var buffer = new MemoryStream())
            {
                using (var writer = new BinaryWriter(buffer))
                {
                    writer.Write(Version);
                    writer.Write(Identity.AuthenticationType ?? "");
                    writer.Write(Identity.NameClaimType);
                    writer.Write(Identity.RoleClaimType);
                    var claims = Identity.Claims.ToList();
                    writer.Write(claims.Count);
                    foreach (var claim in claims)
                    {
                        writer.Write(claim.Type);
                        writer.Write(claim.Value);
                        writer.Write(claim.ValueType);
                    }
                    writer.Write(IssuedUtc.Ticks);
                    writer.Write(ExpiresUtc.Ticks);
                    writer.Write(IsPersistent);
                }
                return Base64Url(MachineKey.Protect(buffer.ToArray(), "Microsoft.Owin.Security", purpose));
            }
        }

        /// <summary>The ticket in the text, or null when it was not made here, is damaged or has expired.</summary>
        public static Ticket Unprotect(string text, string purpose)
        {
            try
            {
                var data = MachineKey.Unprotect(FromBase64Url(text), "Microsoft.Owin.Security", purpose);
                using (var reader = new BinaryReader(new MemoryStream(data)))
                {
                    if (reader.ReadInt32() != Version)
                        return null;
                    var authenticationType = reader.ReadString();
                    var nameType = reader.ReadString();
                    var roleType = reader.ReadString();
                    var claims = new List<Claim>();
                    for (int i = reader.ReadInt32(); i > 0; i--)
                        claims.Add(new Claim(reader.ReadString(), reader.ReadString(), reader.ReadString()));
                    var ticket = new Ticket
                    {
                        Identity = new ClaimsIdentity(claims, authenticationType, nameType, roleType),
                        IssuedUtc = new DateTime(reader.ReadInt64(), DateTimeKind.Utc),
                        ExpiresUtc = new DateTime(reader.ReadInt64(), DateTimeKind.Utc),
                        IsPersistent = reader.ReadBoolean()
                    };
                    return ticket.ExpiresUtc > DateTime.UtcNow ? ticket : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text + new string('=', (4 - text.Length % 4) % 4));
        }
    }
}
