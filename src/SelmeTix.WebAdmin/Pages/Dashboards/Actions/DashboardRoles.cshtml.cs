/*
 * Lets an authorized user choose which identity roles are linked to one dashboard. The GET handler
 * loads the dashboard, every role and the dashboard's active role links. The POST handler reloads
 * the same data, treats the posted role names as the new set of links and saves everything in one
 * SaveChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;

namespace SelmeTix.WebAdmin.Pages.Dashboards.Actions
{
    [Authorize]
    public class DashboardRolesModel : PageModel
    {
        private readonly AppDbContext                _context;
        private readonly RoleManager<IdentityRole> _roleManager;

        public DashboardRolesModel(AppDbContext context, RoleManager<IdentityRole> roleManager)
        {
            _context     = context;
            _roleManager = roleManager;
        }

        [BindProperty]
        public Dashboard Dashboard { get; set; }

        public List<IdentityRole>   AllRoles       { get; set; } = new List<IdentityRole>();
        public List<DashboardRole> DashboardRoles { get; set; } = new List<DashboardRole>();

        public async Task<IActionResult> OnGetAsync(Guid? id)
        {
            // A missing id or an unavailable Dashboards set both return NotFound rather than an
            // empty page.
            if (!id.HasValue || _context.Dashboards == null)
            {
                return NotFound();
            }

            var dashboard = await _context.Dashboards.FirstOrDefaultAsync(m => m.Id == id);
            if (dashboard == null)
            {
                return NotFound();
            }

            Dashboard = dashboard;

            AllRoles = _roleManager.Roles.ToList();

            // Soft-deleted links are left out, so only active links count as attached.
            DashboardRoles = await _context.DashboardRoles
                .Where(r => r.DashboardId == Dashboard.Id && !r.IsDeleted)
                .ToListAsync();

            return Page();
        }

        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                // Redisplays the page for the posted id; if no dashboard was bound, the id is null
                // and the result is NotFound.
                return await OnGetAsync(Dashboard?.Id);
            }

            var dashboard = await _context.Dashboards.FirstOrDefaultAsync(m => m.Id == Dashboard.Id);
            if (dashboard == null)
            {
                return NotFound();
            }

            // The dashboard is tracked by the context, so changes the helper makes to it are
            // written by the same SaveChangesAsync as the role links.
            RequestHelperClass.FillFromRequest(dashboard, Request, "Dashboard.Id");

            AllRoles = _roleManager.Roles.ToList();

            DashboardRoles = await _context.DashboardRoles
                .Where(r => r.DashboardId == Dashboard.Id && !r.IsDeleted)
                .ToListAsync();

            // Every active link starts marked for removal, and the loop clears the flag for each
            // role still posted; existing links A and B with posted roles B and C end with A
            // removed, B kept and C added.
            DashboardRoles.ForEach(r => r.IsDeleted = true);

            foreach (string roleName in Request.Form["roles"])
            {
                IdentityRole role = AllRoles.FirstOrDefault(r => r.Name == roleName);

                // Posted names that match no role are ignored.
                if (role == null)
                    continue;

                var dbRole = DashboardRoles.FirstOrDefault(r => r.RoleId == role.Id);

                if (dbRole != null)
                {
                    dbRole.IsDeleted = false;
                }
                else
                {
                    _context.DashboardRoles.Add(new DashboardRole()
                    {
                        DashboardId = Dashboard.Id,
                        RoleId = role.Id
                    });
                }

            }

            // Links still flagged are removed from the table outright, not kept as soft-deleted
            // rows.
            _context.RemoveRange(DashboardRoles.Where(r => r.IsDeleted).ToList());
            await _context.SaveChangesAsync();

            return RedirectToPage("/Dashboards/Details", new { id = Dashboard.Id });
        }
    }
}
