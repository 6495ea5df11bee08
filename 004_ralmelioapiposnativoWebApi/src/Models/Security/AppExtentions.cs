using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace ralmelio.apiposnativo.Models.Security
{
    /// <summary>
    /// The caller's user ID (the NameIdentifier claim of the bearer token), as the core API's
    /// System.AppExtentions gives it; the POS controllers import it from this namespace.
    /// </summary>
    public static class AppExtentions
    {
        public static Guid GetCredentials(this IPrincipal self)
        {
            if (self == null)
                throw new BusinessException(nameof(self));
            return (((ClaimsIdentity)self.Identity)?.Claims.Where(c => c.Type == ClaimTypes.NameIdentifier)
                .Select(c => c.Value).SingleOrDefault().ToGuid()).Value;
        }
    }
}
