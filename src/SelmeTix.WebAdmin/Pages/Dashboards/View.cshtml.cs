/*
 * Loads a dashboard and its widgets for display, returning 404 when the id is unknown. The layout
 * comes from the JSON in Settings, or an empty item list when Settings is empty. One fixed line
 * item is then added to the model on every request.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.ViewModels.DashboardModel;

using System.Web;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class ViewModel : PageModel
    {
        protected readonly AppDbContext _context;

        public Dashboard Dashboard { get; set; }

        public DashboardViewModel DashboardModel { get; set; }

        public string Title = "Дашборд";

        public ViewModel(AppDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> OnGetAsync(Guid id)
        {

            Dashboard = await _context.Dashboards
                .Include(r => r.Widgets)
                .FirstOrDefaultAsync(r => r.Id == id);

            if (Dashboard == null)
            {
                return NotFound();
            }

            // The fallback creates Items explicitly, so the Add below always has a list when
            // Settings is empty.
            DashboardModel = string.IsNullOrEmpty(Dashboard.Settings) ? new DashboardViewModel() { Items = new() } : JsonSerializer.Deserialize<DashboardViewModel>(Dashboard?.Settings);
            // Always adds a 200px by 200px line item at 100px,100px. It is not written back to
            // Settings here.
            DashboardModel.Items.Add(new DashboardItem()
                {
                type = DashboardItemType.line,  
                height = "200px",
                width = "200px",
                x = "100px",
                y = "100px",
              }
              );
            
            return Page();
        }
    }
}
