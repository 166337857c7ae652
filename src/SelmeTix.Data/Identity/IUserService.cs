/*
 * Abstracts how the current user's name and principal are obtained.
 */
using System.Security.Claims;

namespace SelmeTix.Data.Identity
{
    public interface IUserService
    {
        string GetCurrentUserName();
        ClaimsPrincipal GetCurrentUser();
    }
}
