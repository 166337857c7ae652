/*
 * Lists the aggregate functions a column can use; None is the default zero value, and each Display
 * attribute gives an uppercase label such as SUM.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbColumnAggrFunction
    {
        [Display(Name = "NONE")]
        None,
        [Display(Name = "SUM")]
        Sum,
        [Display(Name = "COUNT")]
        Count,
        [Display(Name = "UNIQUES")]
        Uniques,
        [Display(Name = "AVG")]
        Avg,
        [Display(Name = "MIN")]
        Min,
        [Display(Name = "MAX")]
        Max,
    }
}
