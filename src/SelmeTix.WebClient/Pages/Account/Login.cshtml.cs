/*
 * Signs visitors in by user name and password, and signs them out through the Logout handler.
 * There is no model validation: missing fields become empty strings, so the attempt simply fails
 * and shows Error. The sign-in cookie is not persistent, and failures do not count toward lockout.
 */
using SelmeTix.Data.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SelmeTix.WebClient.Pages.Account
{
    /// <summary>
    /// Sign-in by user name (the seeded administrator is "admin"), and sign-out.
    /// </summary>
    public class LoginModel : PageModel
    {
        private readonly SignInManager<AppUser> _signInManager;

        public LoginModel(SignInManager<AppUser> signInManager)
        {
            _signInManager = signInManager;
        }

        [BindProperty]
        public string UserName { get; set; }

        [BindProperty]
        public string Password { get; set; }

        public string ReturnUrl { get; set; }
        public string Error { get; set; }

        public void OnGet(string returnUrl = null)
        {
            ReturnUrl = returnUrl;
        }

        public async Task<IActionResult> OnPostAsync(string returnUrl = null)
        {
            var result = await _signInManager.PasswordSignInAsync(UserName ?? "", Password ?? "", false, lockoutOnFailure: false);
            if (result.Succeeded)
            {
                // Only local return URLs are followed. Anything else, including null, goes to "/".
                return LocalRedirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
            }
            // The return URL is kept so a retry still goes back to the same page.
            ReturnUrl = returnUrl;
            Error = "Неверное имя пользователя или пароль";
            return Page();
        }

        /// <summary>
        /// Reached by posting with handler=Logout. After clearing the sign-in cookie it returns to
        /// the start page.
        /// </summary>
        public async Task<IActionResult> OnPostLogoutAsync()
        {
            await _signInManager.SignOutAsync();
            return RedirectToPage("/Index");
        }
    }
}
