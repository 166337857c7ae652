/*
 * Gathers the soft-deleted dashboards, widgets, templates, themes, sources, connectors, queries
 * and query attributes into one recycle bin, where administrators can restore an item or delete it
 * permanently. LoadDataAsync reads every row whose IsDeleted flag is true and wraps each one in a
 * RecycleBinItem through GetRecycleBinItem, which records the entity's runtime class name and an
 * edit link. Each handler reloads this list first, so it acts only on items that are in the bin at
 * that moment. Permanent removal goes through the recursive RemoveConfirmedAsync, which only marks
 * rows for deletion; the calling handler then commits them with a single SaveChangesAsync.
 */
using System.ComponentModel.DataAnnotations;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.WebAdmin.Pages.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.WebAdmin.Pages.Manage
{
    /// <summary>
    /// Only users in the Administrator role can reach any handler here, including the remove and
    /// restore handlers, which are called through GET.
    /// </summary>
    [Authorize(Roles = "Administrator")]
    public class RecycleBinModel : CommonPageModel
    {
        /// <summary>
        /// Starts empty and is replaced as a whole on each LoadDataAsync call.
        /// </summary>
        public List<RecycleBinItem> RecycleBinItems { get; set; } = new List<RecycleBinItem>();

        /// <summary>
        /// Passes the database context and logger to CommonPageModel, which exposes the context as
        /// _context for every query here.
        /// </summary>
        public RecycleBinModel(AppDbContext context, ILogger<CommonPageModel> logger)
            : base(context, logger)
        {
        }

        public async Task<IActionResult> OnGetAsync()
        {
            await LoadDataAsync();

            return Page();
        }

        /// <summary>
        /// Загрузка данных
        /// </summary>
        public async Task LoadDataAsync()
        {
            // Dashboards
            var dashboards = await _context.Dashboards
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            // The Select calls and the Concat chain below are deferred, so no RecycleBinItem is
            // built until the ToList at the end, after all eight queries have run.
            var itemDashboards = dashboards.Select(r => GetRecycleBinItem(r));
            // Widgets
            var widgets = await _context.DashboardWidgets
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemWidgets = itemDashboards.Concat(widgets.Select(r => GetRecycleBinItem(r)));
            // Sources
            var sources = await _context.Sources
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemSources = itemWidgets.Concat(sources.Select(r => GetRecycleBinItem(r)));
            // Connectors
            var connectors = await _context.SourceConnectors
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemConnectors = itemSources.Concat(connectors.Select(r => GetRecycleBinItem(r)));
            // Sources Queries
            var queries = await _context.SourceQueries
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemQueries = itemConnectors.Concat(queries.Select(r => GetRecycleBinItem(r)));
            // Sources Attributes
            var attrs = await _context.SourceQueryAttrs
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemAttrs = itemQueries.Concat(attrs.Select(r => GetRecycleBinItem(r)));
            // Dashboards Templates
            var templates = await _context.DashboardTemplates
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            var itemTemplates = itemAttrs.Concat(templates.Select(r => GetRecycleBinItem(r)));
            // Dashboards Themes 
            var themes = await _context.DashboardThemes
                .Where(r => r.IsDeleted == true)
                .ToListAsync();
            // The final list keeps query order with no sorting: dashboards first, then widgets,
            // sources, connectors, queries, attributes, templates and themes.
            var itemThemes = itemTemplates.Concat(themes.Select(r => GetRecycleBinItem(r)));

            // Merge
            RecycleBinItems = itemThemes.ToList();
        }

        /// <summary>
        /// Представление одного элемента корзины
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public RecycleBinItem GetRecycleBinItem(DictionaryEntry entry)
        {
            // The switch compares the runtime class name with nameof for each model type. A
            // Dashboard gets '/Dashboards/Details?Id=' followed by its Id, and a Source gets the
            // Directories edit page with the directory fixed to DbInfobases. A SourceQueryAttr or
            // any other class gets an empty URL. The same name is stored in Type and must match
            // the case labels in RemoveConfirmedAsync.
            var URL = entry.GetType().Name switch
            {
                nameof(Dashboard) => $"/Dashboards/Details?Id={entry.Id}",
                nameof(DashboardWidget) => $"/Dashboards/Widget?Id={entry.Id}",
                nameof(DashboardTemplate) => $"/Dashboards/Templates/Item?Id={entry.Id}",
                nameof(DashboardTheme) => $"/Dashboards/Themes/Item?Id={entry.Id}",
                //
                nameof(Source) => $"/Directories/Edit?directory={"DbInfobases"}&id={entry.Id}",
                nameof(SourceConnector) => $"/SourceModel/SourceConnectors/Item?Id={entry.Id}",
                nameof(SourceQuery) => $"/SourceModel/SourceQueries/Item?Id={entry.Id}",
                nameof(SourceQueryAttr) => "",
                //
                _ => "",
            };
            //
            return new RecycleBinItem() 
            { 
                Type = entry.GetType().Name, 
                Id = entry.Id,
                Name = entry.Name, 
                CreatedBy = entry.CreatedBy, 
                Created = entry.Created, 
                ModifiedBy = entry.ModifiedBy, 
                Modified = entry.Modified,
                URL = URL, 
                Entry = entry 
            };
        }

        /// <summary>
        /// Удаление элемента с подтверждением
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IActionResult> OnGetRemoveConfirmed(String type, Guid? id)
        {
            // Reloading here means the check below sees the bin as it is now, not as it was when
            // the page was rendered.
            await LoadDataAsync();

            // Both type and id must match a current bin item, so a row that is not soft-deleted
            // cannot be removed through this handler; a miss returns 404.
            if (!RecycleBinItems.Any(r => r.Type == type && r.Id == id)) return NotFound();
            // RemoveConfirmedAsync only marks rows for removal; nothing reaches the database until
            // the SaveChangesAsync below, which commits the item and its children together.
            await RemoveConfirmedAsync(type, id);
            //
            await _context.SaveChangesAsync();
            //
            return RedirectToPage();
        }

        /// <summary>
        /// Очистка корзины
        /// </summary>
        /// <returns></returns>
        public async Task<IActionResult> OnGetRemoveAllConfirmed()
        {
            await LoadDataAsync();

            // Every bin item is passed on, including children whose soft-deleted parent is also in
            // the bin and is removed by the same loop; all marks are committed by one save.
            foreach (var item in RecycleBinItems)
            {
                await RemoveConfirmedAsync(item.Type, item.Id);
            }
            //
            await _context.SaveChangesAsync();
            //
            return RedirectToPage();
        }

        /// <summary>
        /// Восстановление элемента с корзины
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IActionResult> OnGetRestoreConfirmed(String type, Guid? id)
        {
            await LoadDataAsync();

            // Matching uses only the Id; the type argument appears only in the exception text
            // below.
            var items = RecycleBinItems.Where(r => r.Id == id).ToList();
            if (items.Count() == 0) return NotFound();
            // Two bin items with the same Id, for example a dashboard and a widget sharing a Guid,
            // raise an exception instead of restoring either one.
            if (items.Count() > 1) throw new Exception($"RestoreConfirmed. Non unique id for type={type}, id={id}");
            var entry = items.FirstOrDefault()?.Entry;
            if (entry != null)
            {
                // Only this entity's flag is cleared and its children stay as they are; the change
                // is written only if the entity loaded by LoadDataAsync is tracked by _context.
                entry.IsDeleted = false;
                //
                await _context.SaveChangesAsync();
            }
            //
            return RedirectToPage();
        }

        /// <summary>
        /// Рекурсивное удаление с подтверждением
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private async Task RemoveConfirmedAsync(String type, Guid? id)
        {
            // The type string must equal a model class name as produced by GetRecycleBinItem; a
            // name with no matching case falls through the switch and removes nothing.
            switch (type)
            {
                // Dashboards
                case nameof(Dashboard):
                    {
                        // Include loads all widgets of the dashboard, not only soft-deleted ones,
                        // so every widget is removed along with the dashboard.
                        var dashboard = await _context.Dashboards
                            .Include(r => r.Widgets)
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (dashboard != null)
                        {
                            // Widgets
                            foreach (var widget in dashboard.Widgets)
                            {
                                // Recursing through the DashboardWidget case also marks each
                                // widget's items and filters.
                                await RemoveConfirmedAsync(widget.GetType().Name, widget.Id);
                            }
                            // Roles
                            var roles = await _context.DashboardRoles
                                .Where(r => r.DashboardId == id)
                                .ToListAsync();
                            // Role rows are found by DashboardId rather than through a navigation
                            // property, and they are marked before the dashboard itself.
                            _context.RemoveRange(roles);
                            // Конфиг
                            _context.Remove(dashboard);
                        }
                        break;
                    }
                // Widgets
                case nameof(DashboardWidget):
                    {
                        // Items and Filters are included so that RemoveRange has the child rows
                        // loaded to mark.
                        var widget = await _context.DashboardWidgets
                            .Include(r => r.Items)
                            .Include(r => r.Filters)
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (widget != null)
                        {
                            _context.RemoveRange(widget.Items);
                            _context.RemoveRange(widget.Filters);
                            _context.Remove(widget);
                        }
                        break;
                    }
                // Templates
                case nameof(DashboardTemplate):
                    {
                        // Templates and themes are removed on their own; no child rows are handled
                        // for them.
                        var template = await _context.DashboardTemplates
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (template != null)
                        {
                            _context.Remove(template);
                        }
                        break;
                    }
                // Themes
                case nameof(DashboardTheme):
                    {
                        var theme = await _context.DashboardThemes
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (theme != null)
                        {
                            _context.Remove(theme);
                        }
                        break;
                    }
                // Sources
                case nameof(Source):
                    {
                        // All queries of the source are loaded, and each goes through the
                        // SourceQuery case, which also removes its attributes.
                        var source = await _context.Sources
                            .Include(r => r.Queries)
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (source != null)
                        {
                            // Queries
                            foreach (var query in source.Queries)
                            {
                                await RemoveConfirmedAsync(query.GetType().Name, query.Id);
                            }
                            // Конфиг
                            _context.Remove(source);
                        }
                        break;
                    }
                // Connectors
                case nameof(SourceConnector):
                    {
                        var connector = await _context.SourceConnectors
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (connector != null)
                        {
                            // Sources
                            var sources = await _context.Sources
                                .Include(r => r.Queries)
                                .Where(r => r.Connector == connector)
                                .ToListAsync();
                            // Конфиг
                            _context.Remove(connector);
                        }
                        break;
                    }
                // Queries
                case nameof(SourceQuery):
                    {
                        // The included Attrs are marked first, then the query; both reach the
                        // database on the caller's save.
                        var query = await _context.SourceQueries
                            .Include(r => r.Attrs)
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (query != null)
                        {
                            _context.RemoveRange(query.Attrs);
                            _context.Remove(query);
                        }
                        break;
                    }
                // Attributes
                case nameof(SourceQueryAttr):
                    {
                        // A single attribute has no children here and is removed alone.
                        var attr = await _context.SourceQueryAttrs
                            .FirstOrDefaultAsync(r => r.Id == id);
                        if (attr != null)
                        {
                            _context.Remove(attr);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Элемент корзины
        /// </summary>
        public class RecycleBinItem : DictionaryEntry
        {
            /// <summary>
            /// Link to the item's edit page, or empty when no page is mapped for its type.
            /// </summary>
            public string URL { get; set; }

            /// <summary>
            /// The loaded entity itself, kept so that OnGetRestoreConfirmed can clear its IsDeleted
            /// flag without another query.
            /// </summary>
            public DictionaryEntry Entry { get; set; }

            /// <summary>
            /// GetRecycleBinItem sets this to the entity's class name; 'Unknown' remains only if it
            /// is never assigned.
            /// </summary>
            [Display(Name = "Тип")]
            public string Type { get; set; } = "Unknown";
        }
    }
}
