/*
 * Enumerates data source kinds with display names; value 1 is unused and None has no display name.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Data.Model.SourceModel;

public enum SourceDriver
{
    None = 0,
    [Display(Name = "SQL Server")]
    SQLServer = 2,
    [Display(Name = "PostgreSQL")]
    PostgreSQL = 3,
    [Display(Name = "Excel")]
    Excel = 4,
    [Display(Name = "CSV")]
    CSV = 5,
    [Display(Name = "Memory table")]
    Memory = 6
}
