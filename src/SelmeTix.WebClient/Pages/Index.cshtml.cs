/*
 * Decides the home page's response: while at least one dashboard is published and not
 * soft-deleted, visitors are redirected to the Dashboard page; otherwise the index page itself
 * renders.
 */
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;

namespace SelmeTix.WebClient.Pages
{
    public class IndexModel : PageModel
    {

        AppDbContext _context;

        private readonly ILogger<IndexModel> _logger;

        public IndexModel(AppDbContext context, ILogger<IndexModel> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<IActionResult> OnGetAsync()
        {
            // AnyAsync stops at the first match, and an empty Dashboards table also falls through
            // to Page().
            if (await _context.Dashboards.AnyAsync(r => r.Published && !r.IsDeleted))
            {
                return RedirectToPage("Dashboard");
            }

            return Page();
        }

    }
}
