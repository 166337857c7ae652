/*
 * Two IUserService implementations: one reads the signed-in user from the current HTTP request,
 * the other always reports the fixed name admin with an empty principal.
 */
using System.Security.Claims;
using SelmeTix.Data.Identity;
using Microsoft.AspNetCore.Http;

namespace SelmeTix.Data.Identity
{
    public class UserService : IUserService
    {
        private readonly IHttpContextAccessor _context;
        public UserService(IHttpContextAccessor context)
        {
            _context = context;
        }

        public string GetCurrentUserName()
        {
            // Null when there is no request, no user or no identity name.
            return _context.HttpContext?.User?.Identity?.Name;
        }
        public ClaimsPrincipal GetCurrentUser() { return _context.HttpContext?.User; }
    }

    public class UserServiceAdmin : IUserService
    {
        private string _username = "admin";

        public UserServiceAdmin()
        {
        }
        public string GetCurrentUserName()
        {
            return _username;
        }
        /// <summary>
        /// A principal with no identities, so any role check on it returns false.
        /// </summary>
        public ClaimsPrincipal GetCurrentUser() { return new ClaimsPrincipal(); }
    }
}
