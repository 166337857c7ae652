/*
 * Create-or-edit form for a dashboard's own fields. GET loads the dashboard by id or supplies a
 * blank one. POST looks it up by the bound Id, adds a new entity when none matches, copies request
 * values onto it, saves, and redirects according to the chosen action.
 */
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class ItemModel : CommonPageModel
    {
        public ItemModel(
            Data.AppDbContext context,
            ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        [BindProperty]
        public Dashboard Dashboard { get; set; } = default!;

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            var dashboard = await _context.Dashboards.FirstOrDefaultAsync(m => m.Id == id);
            // A null or unknown id yields a blank Dashboard, so the same form is used for
            // creating.
            Dashboard = dashboard ?? new Dashboard();

            return Page();
        }

        public async Task<IActionResult> OnPostAsync(string action)
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }

            var item = await _context.Dashboards.FirstOrDefaultAsync(m => m.Id == Dashboard.Id);
            if (item == null)
            {
                item = new Dashboard();
                _context.Dashboards.Add(item);
            }

            // Field values are written from the request onto the tracked entity; the bound
            // Dashboard is used here only for its Id lookup.
            Ralvelor.ServiceKit.Helpers.RequestHelperClass.FillFromRequest(item, Request, "Dashboard.Id");
            await _context.SaveChangesAsync();

            // "save_close" goes to the detail page; any other action reloads this form with the
            // saved id, so a newly created dashboard reopens as an existing one.
            switch (action)
            {
                case "save_close":
                    return RedirectToPage("./Details", new { id = item.Id });
                default:
                    return RedirectToPage("./Item", new { id = item.Id });
            }
        }
    }
}
