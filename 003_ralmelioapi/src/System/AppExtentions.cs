/*
 * Reads the caller's NameIdentifier claim as a Guid, throwing BusinessException when the principal
 * is null.
 */
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
namespace System
{
   public static class AppExtentions
    {
        public static Guid GetCredentials(this IPrincipal self) {
            if (self == null)
                throw new BusinessException(nameof(self));
            // More than one NameIdentifier claim makes SingleOrDefault throw.
            return (((ClaimsIdentity) self.Identity)?.Claims.Where(c => c.Type == ClaimTypes.NameIdentifier)
                .Select(c => c.Value).SingleOrDefault().ToGuid()).Value;
        }

    }
}
