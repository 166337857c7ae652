/*
 * Backs the dashboard widget editor. GET loads an existing widget, or a new visible and active
 * one, along with its dashboard and the query lists the form needs. POST reloads or creates the
 * widget, overwrites its fields, items and filters from the posted form, and saves. A separate GET
 * handler stores an inactive, hidden duplicate of a widget with its items and filters. Two more
 * GET handlers return partial rows so the form can add item and filter rows.
 * UpdateCradlePositionAsync writes into DashboardWidget, so it must run only after that property
 * is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using SelmeTix.Data;
using SelmeTix.WebAdmin.Pages.Common;
using SelmeTix.Data.Model.DashboardModel;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data.Model.SourceModel;
using System.Threading.Tasks;
using SelmeTix.Database.Model;
using Microsoft.AspNetCore.Http;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class WidgetModel : CommonPageModel
    {
        public IList<SourceQuery> SourceQueries { get; set; } = new List<SourceQuery>();

        public WidgetModel(AppDbContext context, ILogger<CommonPageModel> logger) : base(context, logger)
        {

        }

        [BindProperty]
        public DashboardWidget DashboardWidget { get; set; }

        [BindProperty]
        public Dashboard Dashboard { get; set; }

        public async Task<IActionResult> OnGetAsync(Guid? id, Guid dashboardId, string cradle = "")
        {
            // A null or unmatched id gives a fresh widget whose Dashboard is null, so dashboardId
            // alone then decides which dashboard is used.
            DashboardWidget = await _context.DashboardWidgets
                .Include(w => w.Dashboard)
                .Include(r => r.Items)
                .Include(s => s.Filters)
                .FirstOrDefaultAsync(m => m.Id == id) ?? new DashboardWidget()
                {
                    Items = new(),
                    IsVisible = true,
                    IsActive = true
                };

            // An existing widget keeps its own dashboard and ignores dashboardId; a new widget
            // with an unknown dashboardId ends in 404.
            Dashboard = DashboardWidget.Dashboard ?? await _context.Dashboards.FirstOrDefaultAsync(r => r.Id == dashboardId);
            if (Dashboard == null)
            {
                return NotFound();
            }

            SourceQueries = await _context.SourceQueries.Include(r => r.Source).Include(s => s.Attrs).Where(r => !r.IsDeleted).ToListAsync();
            // The position count uses the dashboardId argument, even when the widget was loaded
            // with its own dashboard.
            await UpdateCradlePositionAsync(dashboardId, cradle);

            LoadData();
            return Page();
        }

        public async Task<IActionResult> OnGetCreateCopyAsync(Guid? id)
        {
            var widget = await _context.DashboardWidgets
                .Include(w => w.Dashboard)
                .Include(r => r.Items)
                .Include(s => s.Filters)
                .FirstOrDefaultAsync(m => m.Id == id);

            if (widget == null)
            {
                return NotFound();
            }

            // Items and Filters are rebuilt below from clones of each entry, so the copy gets its
            // own child rows.
            DashboardWidget = widget.Clone<DashboardWidget>();
            DashboardWidget.Name = widget.Name + "_copy";
            DashboardWidget.IsActive = false;
            DashboardWidget.IsVisible = false;
            // Places the copy in the source widget's cradle; nothing changes when TemplateCradle
            // is null or empty.
            await UpdateCradlePositionAsync(DashboardWidget.DashboardId, DashboardWidget.TemplateCradle);

            DashboardWidget.Items = new();
            foreach (var item in widget.Items)
            {
                var newItem = item.Clone<DashboardWidgetItem>();
                // Points the cloned item's navigation at the query attr loaded with the original.
                newItem.SourceQueryItem = item.SourceQueryItem;
                DashboardWidget.Items.Add(newItem);
            }

            DashboardWidget.Filters = new();
            foreach (var item in widget.Filters)
            {
                DashboardWidget.Filters.Add(item.Clone<DashboardWidgetFilter>());
            }

            _context.DashboardWidgets.Add(DashboardWidget);
            await _context.SaveChangesAsync();


            // Returns to the details page of the dashboard the copied widget belongs to.
            return RedirectToPage("Details", new { id = widget.DashboardId });
        }

        /// <summary>
        /// Puts the widget last in its cradle by counting the other non-deleted widgets of the
        /// dashboard that share that cradle. For example, two others in cradle "left" give OrderNum
        /// 3. The widget itself is excluded, so re-saving does not push it back. An empty cradle
        /// leaves TemplateCradle and OrderNum untouched.
        /// </summary>
        private async Task UpdateCradlePositionAsync(Guid dashboardId, string cradle)
        {
            if (!string.IsNullOrEmpty(cradle))
            {
                DashboardWidget.TemplateCradle = cradle;
                DashboardWidget.OrderNum = await _context.DashboardWidgets
                    .CountAsync(r => !r.IsDeleted && r.DashboardId == dashboardId && r.Id != DashboardWidget.Id && r.TemplateCradle == cradle) + 1;
            }
        }

        public async Task<IActionResult> OnPostAsync(string action)
        {

            if (!ModelState.IsValid)
            {
                // SourceQueries is not reloaded on this path, so the re-rendered page gets an
                // empty list.
                LoadData();
                return Page();
            }

            // A posted Id that matches no row creates a new widget attached to the posted
            // Dashboard.Id, with empty child lists.
            var widget = await _context.DashboardWidgets.Include(r => r.Dashboard).Include(r => r.Items).Include(r => r.Filters).FirstOrDefaultAsync(m => m.Id == DashboardWidget.Id);
            if (widget == null)
            {
                widget = (_context.DashboardWidgets.Add(new DashboardWidget() { 
                    DashboardId = Dashboard.Id,
                    Items  = new(),
                    Filters = new()})).Entity;
            }
            RequestHelperClass.FillFromRequest(widget, Request, "DashboardWidget.Id");
            FillWidgetAttrsFromRequest(widget);
            FillWidgetFiltersFromRequest(widget);

            // A single save stores the scalar changes and the replaced items and filters together.
            await _context.SaveChangesAsync();

            // "save" stays in the editor for this widget; any other action returns to the
            // dashboard details.
            if (action == "save")
                return RedirectToPage("Widget", new { id = widget.Id, dashboardId = Dashboard.Id });
            else
                return RedirectToPage("Details", new { id = Dashboard.Id });
        }

        /// <summary>
        /// Replaces all items with rows taken from the form. Each value of "widget-attr" is a row
        /// key used to find that row's fields, for example key 5 reads widget-attr-5-title. A bad
        /// item Guid or an unknown sort name throws before anything is saved.
        /// </summary>
        private void FillWidgetAttrsFromRequest(DashboardWidget widget)
        {
            widget.Items.Clear();
            foreach (var key in Request.Form["widget-attr"])
            {
                widget.Items.Add(
                    new DashboardWidgetItem()
                    {
                        OrderNum = Convert.ToInt32(Request.Form[$"widget-attr-{key}-order"]),
                        SourceQueryItemId = Guid.Parse(Request.Form[$"widget-attr-{key}-item"].ToString()),                        
                        Title = Request.Form[$"widget-attr-{key}-title"].ToString(),
                        DataFormat = Request.Form[$"widget-attr-{key}-dataformat"].ToString(),
                        Width = Request.Form[$"widget-attr-{key}-width"].ToString(),
                        Aggregate = Request.Form[$"widget-attr-{key}-aggregate"].ToString(),
                        Sort = Enum.Parse<AiDbColumnSort>(Request.Form[$"widget-attr-{key}-sort"].ToString()),                        
                    }
                );
            }
        }

        /// <summary>
        /// Uses the same keyed-row scheme as the items. When no "widget-filter" keys are posted,
        /// the widget is left with no filters.
        /// </summary>
        private void FillWidgetFiltersFromRequest(DashboardWidget widget)
        {
            widget.Filters.Clear();
            foreach (var key in Request.Form["widget-filter"])
            {
                widget.Filters.Add(
                    new DashboardWidgetFilter()
                    {
                        SourceQueryItemId = Guid.Parse(Request.Form[$"widget-filter-{key}-item"].ToString()),
                        Value = Request.Form[$"widget-filter-{key}-value"].ToString(),
                    }
                );
            }
        }

        private void LoadData()
        {                        
            // Builds the query dropdown of non-deleted queries sorted by name, using Id as the
            // value and Name as the text.
            ViewData["QueryId"] = new SelectList( _context.SourceQueries.Where(r => !r.IsDeleted).OrderBy(r => r.Name), "Id", "Name");
        }

        public IActionResult OnGetWidgetAttrItem(Guid sourceattr)
        {
            // If no attr has this id, SourceQueryItem is null but SourceQueryItemId still carries
            // the requested id.
            return base.Partial("Controls/Widget/AttrItem",
                new DashboardWidgetItem()
                {
                    SourceQueryItem = _context.SourceQueryAttrs.FirstOrDefault(r => r.Id == sourceattr),
                    SourceQueryItemId = sourceattr
                }
            );
        }

        public IActionResult OnGetWidgetFilterItem(Guid sourceattr)
        {
            // Same lookup as the item row, rendered with the filter row partial.
            return base.Partial("Controls/Widget/FilterItem",
                new DashboardWidgetFilter()
                {
                    SourceQueryItem = _context.SourceQueryAttrs.FirstOrDefault(r => r.Id == sourceattr),
                    SourceQueryItemId = sourceattr
                }
            );
        }
    }

}
