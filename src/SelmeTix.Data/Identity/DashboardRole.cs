/*
 * Links a dashboard to an Identity role by its role ID string; these are the grant rows read when
 * computing allowed dashboards.
 */
using System.ComponentModel.DataAnnotations.Schema;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.Data.Identity
{
    public class DashboardRole : BaseEditedEntity
    {
        [ForeignKey("Dashboard")]
        public Guid? DashboardId { get; set; }
        public virtual Dashboard? Dashboard { get; set; }
        public string RoleId { get; set; }
    }
}
