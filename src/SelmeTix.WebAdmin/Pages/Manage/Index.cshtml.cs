/*
 * Serves an empty GET handler for a management page open only to users in the Administrator role.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace SelmeTix.WebAdmin.Pages.Manage
{
    [Authorize(Roles =  "Administrator")]
    public class IndexModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
