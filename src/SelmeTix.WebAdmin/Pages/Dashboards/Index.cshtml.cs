/*
 * Backs the dashboard list page. GET loads non-deleted dashboards and templates. POST flips one
 * dashboard's Published flag and returns to the list. GetEntityAsync overrides the base class's
 * entity lookup with a dashboard query.
 */
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class IndexModel : CommonPageModel
    {
        public IndexModel(
            Data.AppDbContext context,
            ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public List<Dashboard>? Dashboards { get; set; }
        public List<DashboardTemplate> DashboardTemplates { get; set; } = new List<DashboardTemplate>();

        public async Task OnGetAsync()
        {
            // Dashboards flagged IsDeleted are left out of the list.
            Dashboards = await _context.Dashboards.Where(r => !r.IsDeleted).ToListAsync();

            DashboardTemplates = await _context.DashboardTemplates.Where(r => !r.IsDeleted).ToListAsync();
        }

        /// <summary>
        /// No IsDeleted filter applies here, so deleted dashboards are still found; a null or
        /// unknown id gives null.
        /// </summary>
        public override async Task<Data.Model.Common.BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return await _context.Dashboards.FirstOrDefaultAsync(r => r.Id == id);
        }

        public async Task<IActionResult> OnPostAsync(Guid itemid, string? action, int? value)
        {
            var item = await _context.Dashboards.FirstOrDefaultAsync(r => r.Id == itemid);
            if (item == null)
            {
                return NotFound();
            }
            // Only "togglepublished" changes anything; any other action redirects with no change.
            switch (action)
            {
                case "togglepublished":
                    item.Published = !item.Published;
                    await _context.SaveChangesAsync();
                    break;

                default:
                    break;
            }

            return RedirectToPage();
        }
    }
}
