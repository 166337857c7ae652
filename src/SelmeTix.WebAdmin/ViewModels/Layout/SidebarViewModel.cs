/*
 * Supplies the sidebar with the current-URL check and with lists of sources and dashboards read
 * from AppDbContext.
 */
using SelmeTix.Data;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.SourceModel;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace SelmeTix.WebAdmin.ViewModels.Layout
{

    public class SidebarViewModel
    {

        private readonly AppDbContext _context;
        private string baseURL;
        private ClaimsPrincipal User;

        public SidebarViewModel(AppDbContext context, ClaimsPrincipal User, string baseURL)
        {
            this.baseURL = baseURL;
            this.User = User;
            _context = context;
        }

        /// <summary>
        /// A plain case-sensitive substring test: with baseURL /Sources/Edit, the item Sources
        /// gives "active show" and the item sources gives an empty string.
        /// </summary>
        public string ItemClass(string item)
        {
            if (baseURL.Contains(item))
            {
                return "active show";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Each read runs a new query; deleted sources are left out, but their loaded queries are
        /// not filtered.
        /// </summary>
        public List<Source> Sources => _context.Sources.Include(r=>r.Queries).Where(r=>!r.IsDeleted).ToList();


        /// <summary>
        /// Only published, non-deleted dashboards, sorted by Number, and queried again on every
        /// read.
        /// </summary>
        public List<Dashboard> Dashboards => _context.Dashboards.Where(r => !r.IsDeleted && r.Published).OrderBy(r => r.Number).ToList();


    }
}
