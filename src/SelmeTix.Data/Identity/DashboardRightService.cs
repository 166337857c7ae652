/*
 * Computes which dashboard IDs the caller may open. The current user name comes from IUserService
 * and is resolved to a user row, then to its role IDs, then to non-deleted grants in
 * DashboardRoles. The result keeps published, non-deleted dashboards that are either anonymous or
 * granted, sorted by Number.
 */
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.DashboardModel;
using Microsoft.AspNetCore.Http;

namespace SelmeTix.Data.Identity
{
    /// <summary>
    /// Права пользователей к дашбордам
    /// </summary>
    public class DashboardRightService
    {
        private readonly AppDbContext _context;
        private readonly IUserService _userService;

        public DashboardRightService(AppDbContext context, IUserService userService)
        {
            _context = context;
            _userService = userService;
        }

        public List<Guid> GetAllowedDashboardIDs()
        {
            var user = _context.Users.FirstOrDefault(r => r.UserName == _userService.GetCurrentUserName());
            // A missing user is replaced by a new AppUser, whose newly generated Id matches no
            // role rows, so only anonymous dashboards remain.
            user ??= new AppUser();
            List<string> userRoles = _context.UserRoles.Where(r => r.UserId == user.Id).Select(r => r.RoleId).ToList();

            // Soft-deleted grants are skipped, and a null DashboardId maps to Guid.Empty.
            List<Guid> ids = _context.DashboardRoles.Where(r => userRoles.Contains(r.RoleId) && !r.IsDeleted).Select(r => r.DashboardId ?? Guid.Empty).ToList();
            return _context.Dashboards
                .Where(r => !r.IsDeleted && r.Published)
                .Where(r => r.AllowAnonymous || ids.Contains(r.Id))
                .OrderBy(r => r.Number)
                .Select(r => r.Id).ToList();
        }

        public List<Guid> GetAnonymousDashboardIDs()
        {
            return _context.Dashboards
                .Where(r => !r.IsDeleted && r.Published)
                .Where(r => r.AllowAnonymous)
                .OrderBy(r => r.Number)
                .Select(r => r.Id).ToList();
        }
    }
}
