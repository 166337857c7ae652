using System.Security.Claims;
using SelmeTix.Data.Identity;
using Microsoft.AspNetCore.Identity;

namespace SelmeTix.AuthManager
{
    /// <summary>
    /// Tells the pages whether the visitor is signed in, and so whether a sign-in could open what
    /// is refused now.
    /// </summary>
    public class AuthManagerService
    {
        private readonly SignInManager<AppUser> _signInManager;

        public AuthManagerService(SignInManager<AppUser> signInManager)
        {
            _signInManager = signInManager;
        }

        public bool IsSignedIn(ClaimsPrincipal user)
        {
            return _signInManager.IsSignedIn(user);
        }

        /// <summary>
        /// A visitor not signed in yet may still sign in; a signed-in user has no other way.
        /// </summary>
        public bool CanAuthorize(ClaimsPrincipal user)
        {
            return !IsSignedIn(user);
        }
    }
}
