/*
 * Sort direction for a column, with None as the default value; Display attributes give the labels.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbColumnSort
    {
        [Display(Name = "None")]
        None,
        [Display(Name = "ASC")]
        Asc,
        [Display(Name = "DESC")]
        Desc,
    }
}
