/*
 * Supplies the layout's sidebar: which menu entry is active for the current URL, the non-deleted
 * sources with their queries, and the published dashboards the user may open. The allowed
 * dashboard ids are fetched once, in the constructor.
 */
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace SelmeTix.WebClient.ViewModels.Layout
{
    public class SidebarViewModel
    {
        AppDbContext _context;
        DashboardRightService _dashboardRightService;
        string baseURL;
        ClaimsPrincipal User;
        List<Guid> dashboards = new List<Guid>();
        public SidebarViewModel(AppDbContext context, ClaimsPrincipal User, DashboardRightService dashboardRightService, string baseURL)
        {
            this.baseURL = baseURL;
            this.User = User;
            _context = context;
            _dashboardRightService = dashboardRightService;
            dashboards = _dashboardRightService.GetAllowedDashboardIDs();
        }
        

        /// <summary>
        /// This is a substring match: with baseURL "/dashboard?id=…", the item "dashboard" returns
        /// "active show", and any item that does not occur in the URL gets an empty class.
        /// </summary>
        public string ItemClass(string item)
        {
            if (baseURL.Contains(item))
            {
                return "active show";
            }
            return "";
        }

        /// <summary>
        /// Every read runs a new database query.
        /// </summary>
        public List<Source> Sources
        {
            get
            {
                return _context.Sources.Include(r => r.Queries).Where(r => !r.IsDeleted).ToList();
            }
        }
        List<Dashboard> GetDashboards()
        {
           // Dashboards marked AllowAnonymous are listed even when their id is not in the allowed
           // list. The result is ordered by Number, and it is queried again on every read of
           // Dashboards.
           return _context.Dashboards.Where(r => !r.IsDeleted && r.Published).Where(r => r.AllowAnonymous || (dashboards.Contains(r.Id))).OrderBy(r=> r.Number).ToList();
        }


        public List<Dashboard> Dashboards
        {
            get
            {
                return GetDashboards();
            }
        }


    }
}
