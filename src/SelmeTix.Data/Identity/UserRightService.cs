/*
 * Holds the HTTP context accessor and the database context; its only method returns the principal
 * of the current request, or null outside a request.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace SelmeTix.Data.Identity
{
    public class UserRightService
    {
        private readonly IHttpContextAccessor _httpcontext;
        private readonly AppDbContext _context;

        public UserRightService(IHttpContextAccessor httpcontext, AppDbContext context)
        {
            _httpcontext = httpcontext;
            _context = context;
        }

        ClaimsPrincipal GetCurrentUser() { return _httpcontext.HttpContext?.User; }
    }
}
