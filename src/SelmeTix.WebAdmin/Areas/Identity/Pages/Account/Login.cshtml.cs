/*
 * Handles admin sign-in with SignInManager by user name and password. The sign-in cookie is not
 * persistent, and failed attempts do not count toward lockout. The return URL is kept across the
 * GET and the POST so that the form can send the user back after success.
 */
using System.ComponentModel.DataAnnotations;
using SelmeTix.Data.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SelmeTix.WebAdmin.Areas.Identity.Pages.Account
{
    /// <summary>
    /// Sign-in by user name (the seeded "admin" has no e-mail login), in place of Identity UI's page.
    /// </summary>
    [AllowAnonymous]
    public class LoginModel : PageModel
    {
        private readonly SignInManager<AppUser> _signInManager;

        public LoginModel(SignInManager<AppUser> signInManager)
        {
            _signInManager = signInManager;
        }

        [BindProperty, Required, Display(Name = "Пользователь")]
        public string UserName { get; set; }

        [BindProperty, Required, DataType(DataType.Password), Display(Name = "Пароль")]
        public string Password { get; set; }

        public string ReturnUrl { get; set; }

        public void OnGet(string returnUrl = null)
        {
            ReturnUrl = returnUrl;
        }

        public async Task<IActionResult> OnPostAsync(string returnUrl = null)
        {
            ReturnUrl = returnUrl;
            // If a required field is missing, the form is shown again with its errors and no
            // sign-in is attempted.
            if (!ModelState.IsValid)
                return Page();

            var result = await _signInManager.PasswordSignInAsync(UserName, Password, false, lockoutOnFailure: false);
            if (!result.Succeeded)
            {
                // The empty key attaches the message to the whole form, not to one field.
                ModelState.AddModelError(string.Empty, "Invalid login attempt.");
                return Page();
            }
            // Only local URLs are followed. A null or external returnUrl goes to "/", which avoids
            // the exception LocalRedirect throws for non-local targets.
            return LocalRedirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
        }
    }
}
