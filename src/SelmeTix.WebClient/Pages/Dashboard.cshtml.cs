/*
 * Works out which dashboard to show from an id or a name and checks it against the dashboard ids
 * the caller may see: a signed-in user gets their allowed list, anyone else the anonymous list. It
 * then loads the dashboard's active widgets and the template and theme used to render it. When
 * nothing can be chosen or access is not allowed, the caller gets a 404 if CanAuthorize is false
 * for them, and otherwise a redirect to login that comes back here. A second handler clears the
 * query engine's cache and reloads the same dashboard.
 */
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.AuthManager;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Engine;
using SelmeTix.WebClient.ViewModels.Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelmeTix.WebClient.Pages
{
    public class DashboardModel : CommonPageModel
    {
        AppDbContext _context;
        IQueryEngine _engine;
        AuthManagerService _authManager;
        DashboardRightService _dashboardRightService;

        public DashboardModel(AppDbContext context, IQueryEngine engine, AuthManagerService authManager, DashboardRightService dashboardRightService)
        {
            _context = context;
            _engine = engine;
            _authManager = authManager;
            _dashboardRightService = dashboardRightService;
        }

        public Dashboard Dashboard { get; set; } = new Dashboard();
        public List<DashboardWidget> Widgets { get; set; } = new List<DashboardWidget>();

        public DashboardTemplate DashboardTemplate { get; set; } = new DashboardTemplate();

        public DashboardTheme DashboardTheme { get; set; } = new DashboardTheme();

        public Guid? Id = null;
        public string Name = null;

        public async Task<IActionResult> OnGetAsync(Guid? id, string name)
        {
            // These keep the values exactly as requested, because the local id is reassigned
            // below; Id stays null when the page falls back to a name or to the default dashboard.
            Id = id;
            Name = name;

            // One list is picked here and used twice: to choose a default dashboard and to check
            // access.
            List<Guid> allowedDashboards = _authManager.IsSignedIn(User) ? _dashboardRightService.GetAllowedDashboardIDs() : _dashboardRightService.GetAnonymousDashboardIDs();



            // An id always wins over a name. An unknown name leaves id null, so the default
            // dashboard is used.
            if (id == null && !string.IsNullOrEmpty(name))
            {
                var d = await _context.Dashboards.FirstOrDefaultAsync(r => r.Name == name);
                id = d?.Id;
            }
            if (id == null)
            {
                // An empty list yields Guid.Empty rather than null.
                id = allowedDashboards.FirstOrDefault();
            }
            if (GuidHelper.IsNullOrEmpty(id))
            {
                if (!_authManager.CanAuthorize(User))
                {
                    return NotFound();
                }
                // The return URL has no id, so after login the first allowed dashboard is chosen
                // again.
                return RedirectToPage("/Account/Login", new { returnUrl = $"/dashboard" });
            }


            var dashboard = await _context.Dashboards.FirstOrDefaultAsync(r => r.Id == id);
            if (dashboard == null)
            {
                return NotFound();
            }

            // id cannot be null here; the ?? only turns the Guid? into the Guid that Contains
            // takes.
            if (!allowedDashboards.Contains(id ?? Guid.Empty))
            {
                if (!_authManager.CanAuthorize(User))
                {
                    return NotFound();
                }
                // The return URL carries the id, so after login the user comes back to this same
                // dashboard.
                return RedirectToPage("/Account/Login", new { returnUrl = $"/dashboard?id={id}" });
            }

            Dashboard = dashboard;

            // Items with their source query items and each widget's query are loaded eagerly, so
            // the view needs no further queries; inactive or deleted widgets are left out.
            Widgets = await _context.DashboardWidgets
                 .Include(r => r.Items)
                 .ThenInclude(r => r.SourceQueryItem)
                 .Include(r => r.Query)
                 .Where(r => r.DashboardId == id)
                 .Where(r => r.IsActive && !r.IsDeleted)
                 .ToListAsync();

            var template = await _context.DashboardTemplates.FirstOrDefaultAsync(r => r.Name == Dashboard.Template && !r.IsDeleted);
            // The lookup falls back from the named template to one named "default" and then to a
            // new empty instance, so DashboardTemplate is never null.
            DashboardTemplate = template ?? await _context.DashboardTemplates.FirstOrDefaultAsync(r => r.Name == "default" && !r.IsDeleted) ?? new DashboardTemplate();


            var theme = await _context.DashboardThemes.FirstOrDefaultAsync(r => r.Name == Dashboard.Theme && !r.IsDeleted);
            // Uses the same three-step fallback for the theme.
            DashboardTheme = theme ?? await _context.DashboardThemes.FirstOrDefaultAsync(r => r.Name == "default" && !r.IsDeleted) ?? new DashboardTheme();


            return Page();
        }
        /// <summary>
        /// Redirecting with only route values returns to this page's plain GET, so OnGetAsync runs
        /// again with the same id and name.
        /// </summary>
        public IActionResult OnGetClearCash(Guid? id, string name)
        {
            _engine.ClearCache();
            return RedirectToPage(new { id = id, name = name });
        }
    }

}
