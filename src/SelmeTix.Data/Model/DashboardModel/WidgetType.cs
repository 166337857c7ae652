/*
 * Enumerates widget kinds with English display names; values are explicit because the numbering
 * skips 1, 10 and 12.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Data.Model.DashboardModel;

public enum WidgetType
{
    [Display(Name = "Text")]
    Text = 0,
    /// <summary>
    /// The member name Grid differs from its Table label, as Matrix differs from Pivot table.
    /// </summary>
    [Display(Name = "Table")]
    Grid = 2,
    [Display(Name = "Line chart")]
    Line = 3,
    [Display(Name = "Bar chart")]
    Bar = 4,
    [Display(Name = "Pie chart")]
    Pie = 5,
    [Display(Name = "Filter")]
    Filter = 6,
    [Display(Name = "Value")]
    Value = 7,
    [Display(Name = "Filter (multy)")]
    FilterMulty = 8,
    [Display(Name = "Pivot table")]
    Matrix = 9,
    [Display(Name = "Card")]
    Card = 11,
    [Display(Name = "Custom")]
    Custom = 13,
}
