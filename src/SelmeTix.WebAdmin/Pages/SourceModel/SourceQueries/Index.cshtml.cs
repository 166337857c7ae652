/*
 * Lists non-deleted source queries with the dashboards that use them. OnGetAsync loads the queries
 * with their sources, the non-deleted dashboards with their widgets, and the non-deleted widgets
 * with their dashboards. ConnectedDashboards works only on those loaded widgets, so before
 * OnGetAsync runs it returns an empty list.
 */
using SelmeTix.Data;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.SourceModel.SourceQueries
{
    [Authorize]
    public class IndexModel : CommonPageModel
    {
        public IndexModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public IList<SourceQuery> SourceQuery { get; set; } = new List<SourceQuery>();
        public IList<Dashboard> Dashboards { get; set; } = new List<Dashboard>();
        public IList<DashboardWidget> Widgets { get; set; } = new List<DashboardWidget>();

        public async Task OnGetAsync()
        {
            SourceQuery = await _context.SourceQueries
                        .Include(s => s.Source)
                        .Where(r => !r.IsDeleted).ToListAsync();

            Dashboards = await _context.Dashboards
                        .Include(r => r.Widgets)
                        .Where(r => !r.IsDeleted).ToListAsync();

            Widgets = await _context.DashboardWidgets
                        .Include(r => r.Dashboard)
                        .Where(r => !r.IsDeleted).ToListAsync();
        }

        /// <summary>
        /// Deleted queries are found too; returns null when no query has this id.
        /// </summary>
        public override async Task<BaseEditedEntity?> GetEntityAsync(Guid? id)
        {
            return await _context.SourceQueries
                .FirstOrDefaultAsync(r => r.Id == id);
        }

        /// <summary>
        /// A dashboard appears once even when several of its widgets use the query, because tracked
        /// widgets from one query share Dashboard instances. Widgets on deleted dashboards, or with
        /// no dashboard, are skipped.
        /// </summary>
        public List<Dashboard> ConnectedDashboards(Guid queryId)
        {
            return Widgets.Where(r => !r.IsDeleted && r.QueryId == queryId && r.Dashboard != null && !r.Dashboard.IsDeleted)
                    .Select(r => r.Dashboard)
                    .Distinct()
                    .ToList();
        }
    }
}
