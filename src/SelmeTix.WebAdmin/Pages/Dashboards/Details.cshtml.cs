/*
 * Serves the admin detail page for one dashboard. The GET handler loads the dashboard with its
 * widgets, every source query and the template matched by name, and the page then resolves query
 * names through QueryName. Other handlers delete a widget together with its items, copy the
 * dashboard with its non-deleted widgets, items and filters, toggle a widget's active or visible
 * flag, and export or import the dashboard as JSON. Each handler that changes data redirects back
 * to this page (for a copy, to the copy's page), so the view is rebuilt by OnGetAsync.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;

namespace SelmeTix.WebAdmin.Pages.Dashboards
{
    [Authorize]
    public class DetailsModel : CommonPageModel
    {
        public DetailsModel(
            Data.AppDbContext context,
            ILogger<CommonPageModel> logger) : base(context, logger)
        {
        }

        public Dashboard? Dashboard { get; set; }
        public List<SourceQuery>? Queries { get; set; }
        public DashboardTemplate? Template { get; set; }

        [BindProperty]
        public IFormFile? UploadFile { get; set; }

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            if (id == null || _context.Dashboards == null)
            {
                return NotFound();
            }

            // Only widgets are included here; their items and filters are not loaded for the
            // detail view.
            var dash = await _context.Dashboards.Include(r => r.Widgets).FirstOrDefaultAsync(m => m.Id == id);
            if (dash == null)
            {
                return NotFound();
            }
            else
            {
                Dashboard = dash;
            }

            // All queries are loaded at once so QueryName can look names up in memory; Queries is
            // set only in this handler.
            Queries = await _context.SourceQueries.ToListAsync();

            if (!string.IsNullOrEmpty(Dashboard.Template))
            {
                // The template is matched by its Name, not by key; with several matches the first
                // is taken, and with none Template stays null.
                Template = await _context.DashboardTemplates.Where(r => r.Name == Dashboard.Template).FirstOrDefaultAsync();
            }

            return Page();
        }

        public async Task<IActionResult> OnGetDeleteWidgetConfirmed(Guid id)
        {
            var entity = await _context.DashboardWidgets.Include(r => r.Items).FirstOrDefaultAsync(r => r.Id == id);
            if (entity == null)
                return NotFound();

            // The widget's items are removed explicitly alongside the widget, and both deletions
            // go out in the same SaveChangesAsync.
            _context.RemoveRange(entity.Items);
            _context.Remove(entity);
            await _context.SaveChangesAsync();
            // DashboardId is still readable after the save because the removed entity stays in
            // memory.
            return RedirectToPage(new { id = entity.DashboardId });
        }

        public async Task<IActionResult> OnGetCreateCopyAsync(Guid id)
        {
            var dashboard = await _context.Dashboards
                .Include(r => r.Widgets).ThenInclude(r => r.Items)
                .Include(r => r.Widgets).ThenInclude(r => r.Filters)
                .FirstOrDefaultAsync(m => m.Id == id);
            if (dashboard == null)
                return NotFound();

            // The copy's Number is one above the highest non-deleted dashboard, so numbers 3 and 7
            // give 8; with none left it is 1.
            var all = await _context.Dashboards.Where(r => !r.IsDeleted).ToListAsync();
            // If Clone returns anything other than a Dashboard, a blank Dashboard is used instead.
            var newDash = dashboard.Clone() as Dashboard ?? new Dashboard();
            newDash.Number = all.Select(r => r.Number).DefaultIfEmpty().Max() + 1;
            newDash.Title = dashboard.Title + " copy";
            newDash.Published = false;
            // The cloned widget list is replaced so that only copies of non-deleted widgets are
            // attached below; items and filters get the same treatment per widget.
            newDash.Widgets = new List<DashboardWidget>();

            foreach (var widget in dashboard.Widgets.Where(r => !r.IsDeleted))
            {
                var newWidget = widget.Clone() as DashboardWidget ?? new DashboardWidget();
                newDash.Widgets.Add(newWidget);
                newWidget.Items = new List<DashboardWidgetItem>();
                newWidget.Filters = new List<DashboardWidgetFilter>();

                foreach (var item in widget.Items.Where(r => !r.IsDeleted))
                    newWidget.Items.Add(item.Clone() as DashboardWidgetItem);

                foreach (var item in widget.Filters.Where(r => !r.IsDeleted))
                    newWidget.Filters.Add(item.Clone() as DashboardWidgetFilter);
            }

            // Adding the root dashboard also adds the new widgets, items and filters reachable
            // from it, so one save inserts the whole copy.
            _context.Dashboards.Add(newDash);
            await _context.SaveChangesAsync();
            return RedirectToPage(new { id = newDash.Id });
        }

        /// <summary>
        /// The widgets are exported with their items and filters.
        /// </summary>
        public async Task<IActionResult> OnGetExportConfigAsync(Guid id)
        {
            var dashboard = await _context.Dashboards
                .Include(r => r.Widgets).ThenInclude(r => r.Items)
                .Include(r => r.Widgets).ThenInclude(r => r.Filters)
                .FirstOrDefaultAsync(m => m.Id == id);
            if (dashboard == null)
                return NotFound();

            var options = new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic),
                WriteIndented = true
            };

            // The whole loaded graph is serialized, including widgets, items and filters flagged
            // as deleted, since none are filtered out here.
            var json = JsonSerializer.Serialize(dashboard, options);
            if (json == null)
                return NotFound();

            return File(Encoding.UTF8.GetBytes(json), "application/json", dashboard.Name + ".json");
        }

        public async Task<IActionResult> OnPostAsync(Guid itemid, string? action, int? value)
        {
            var item = await _context.DashboardWidgets.FirstOrDefaultAsync(r => r.Id == itemid);
            if (item == null)
            {
                return NotFound();
            }
            // A null or unrecognised action changes nothing, but the redirect still happens.
            switch (action)
            {
                case "toggleactive":
                    item.IsActive = !item.IsActive;
                    await _context.SaveChangesAsync();
                    break;
                case "togglevisible":
                    item.IsVisible = !item.IsVisible;
                    await _context.SaveChangesAsync();
                    break;

                default:
                    break;
            }

            return RedirectToPage(new { id = item.DashboardId });
        }

        public async Task<IActionResult> OnPostUploadConfigAsync(Guid id)
        {
            if (UploadFile == null)
                return BadRequest();

            using (var memoryStream = new MemoryStream())
            {
                // The whole upload is buffered in memory and decoded as UTF-8.
                await UploadFile.CopyToAsync(memoryStream);
                var buffer = memoryStream.ToArray();
                var str = Encoding.UTF8.GetString(buffer);

                // Default serializer options apply, so property names must match case-sensitively;
                // malformed JSON throws, and a JSON null yields null.
                Dashboard? dashboard = JsonSerializer.Deserialize<Dashboard>(str);
                await ImportDashboard(id, dashboard);
            }

            return RedirectToPage(new { id });
        }

        private async Task ImportDashboard(Guid id, Dashboard? dashboard)
        {
            // A null import or an unknown target id returns silently, and the caller still
            // redirects as if it had succeeded.
            if (dashboard == null)
                return;

            var target = await _context.Dashboards.Include(r => r.Widgets).FirstOrDefaultAsync(m => m.Id == id);
            if (target == null)
                return;

            // Existing widgets are deleted in their own save before the imported ones are
            // attached, so the target ends up holding only the imported widgets.
            if (target.Widgets.Count > 0)
            {
                _context.DashboardWidgets.RemoveRange(target.Widgets);
                await _context.SaveChangesAsync();
            }

            foreach (var item in dashboard.Widgets)
            {
                // Each imported widget is wrapped by the DashboardWidget copy constructor rather
                // than attached directly.
                target.Widgets.Add(new DashboardWidget(item));
            }
            await _context.SaveChangesAsync();
        }

        public string? QueryName(Guid? id)
        {
            // Returns null when id is null or matches no loaded query.
            return Queries.FirstOrDefault(r => r.Id == id)?.Name;
        }
    }
}
