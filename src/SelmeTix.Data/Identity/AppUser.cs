/*
 * Extends the ASP.NET Core Identity user with profile text fields and two flags, with lengths
 * capped by StringLength for Entity Framework Core.
 */
using Microsoft.AspNetCore.Identity;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SelmeTix.Data.Identity
{
    public class AppUser : IdentityUser
    {
        /// <summary>
        /// An account flag kept separately from the EmailConfirmed flag inherited from
        /// IdentityUser.
        /// </summary>
        public bool Confirmed { get; set; }
        /// <summary>
        /// Фамилия, Имя, Отчество
        /// </summary>
        [StringLength(100)]
        public string? FullName { get; set; }
        /// <summary>
        /// Должность
        /// </summary>
        [StringLength(100)]
        public string? Position { get; set; }
        /// <summary>
        /// Телефон
        /// </summary>
        [StringLength(100)]
        public string? Phone { get; set; }
        /// <summary>
        /// Организация
        /// </summary>
        [StringLength(500), PersonalData]
        public string? Organization { get; set; }

        /// <summary>
        /// Marks the user as deleted while keeping the row.
        /// </summary>
        [Display(Name = "Удален")]
        public bool IsDeleted { get; set; }
    }
}
