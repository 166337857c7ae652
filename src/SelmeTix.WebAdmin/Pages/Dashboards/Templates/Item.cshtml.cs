using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;

namespace SelmeTix.WebAdmin.Pages.Dashboards.Templates
{
    /// <summary>
    /// Creates (no id) or edits a dashboard template; dashboards name it in their Template field.
    /// </summary>
    [Authorize]
    public class ItemModel : CommonItemPageModel<DashboardTemplate>
    {
        public ItemModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }
    }
}
