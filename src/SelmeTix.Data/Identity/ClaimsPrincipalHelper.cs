/*
 * Adds extension methods that check a ClaimsPrincipal's role membership against the built-in role
 * names.
 */
using System.Security.Claims;

namespace SelmeTix.Data.Identity
{
    public static class ClaimsPrincipalHelper
    {
        /// <summary>
        /// True only with Administrator membership; a user who is only an analyst gets false.
        /// </summary>
        public static bool IsAdministrator(this ClaimsPrincipal User)
        {
            return User.IsInRole(BuiltinRoles.Administrator);
        }
        public static bool IsAnalyst(this ClaimsPrincipal User)
        {
            return User.IsInRole(BuiltinRoles.Analyst);
        }
    }
}
