using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;

namespace SelmeTix.WebAdmin.Pages.Dashboards.Themes
{
    /// <summary>
    /// Creates (no id) or edits a dashboard theme; dashboards name it in their Theme field.
    /// </summary>
    [Authorize]
    public class ItemModel : CommonItemPageModel<DashboardTheme>
    {
        public ItemModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }
    }
}
