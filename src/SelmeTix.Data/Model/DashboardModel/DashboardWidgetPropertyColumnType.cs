/*
 * Enumerates five column kinds with explicit values 0 through 4.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.SourceModel;

namespace SelmeTix.Data.Model.DashboardModel;

public enum DashboardWidgetPropertyColumnType
{
    None = 0,
    Key = 1,
    Sum = 2,
    Count = 3,
    Formula = 4
}
