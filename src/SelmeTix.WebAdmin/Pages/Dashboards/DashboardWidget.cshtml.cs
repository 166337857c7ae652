/*
 * Razor page model that loads one dashboard with its widgets by the id in the request and renders
 * it, answering 404 when no dashboard matches; only authenticated users reach it.
 */
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.ViewModels.DashboardModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class DashboardModel : PageModel
    {
        protected readonly AppDbContext _context;

        public Dashboard Dashboard { get; set; }
        public string Title = "Дашборд";

        public WidgetTemplateModel TemplateModel { get; set; } = new WidgetTemplateModel();

        public DashboardModel(
            AppDbContext context)
        {
            _context = context;
        }


        public async Task<IActionResult> OnGetAsync(Guid id)
        {
            // Include loads Widgets in the same query so the page can render them;
            // FirstOrDefaultAsync gives null for an unknown id, which the check below turns into
            // NotFound.
            Dashboard = await _context.Dashboards.Include(r => r.Widgets).FirstOrDefaultAsync(r => r.Id == id);

            if (Dashboard == null)
            {
                return NotFound();
            }

            return Page();
        }
    }
}
