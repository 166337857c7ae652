using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.Dashboards.Themes
{
    /// <summary>
    /// Creates (no id) or edits a dashboard theme; dashboards name it in their Theme field.
    /// </summary>
    [Authorize]
    public class ItemModel : CommonPageModel
    {
        public ItemModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public DashboardTheme Item { get; set; }

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            Item = await _context.DashboardThemes.FirstOrDefaultAsync(r => r.Id == id) ?? new DashboardTheme();
            return Page();
        }

        public async Task<IActionResult> OnPostAsync(Guid? id)
        {
            var item = await _context.DashboardThemes.FirstOrDefaultAsync(r => r.Id == id);
            if (item == null)
                _context.Add(item = new DashboardTheme());

            item.FillFromRequest(Request, "DashboardTheme.Id");
            await _context.SaveChangesAsync();
            return RedirectToPage(new { id = item.Id });
        }

        public override async Task<BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return await _context.DashboardThemes.FirstOrDefaultAsync(r => r.Id == id);
        }
    }
}
