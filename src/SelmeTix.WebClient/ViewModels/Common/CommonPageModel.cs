/*
 * Base page model that gives derived pages an AccessDenied helper, which redirects to the account
 * access-denied page.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SelmeTix.WebClient.ViewModels.Common
{
    public class CommonPageModel : PageModel
    {
        public IActionResult AccessDenied()
        {
            return RedirectToPage("/Account/AccessDenied");
        }
    }

}
