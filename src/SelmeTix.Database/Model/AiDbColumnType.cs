/*
 * Roles a column can play in a table, each with a Russian Display label for user interfaces; Key
 * is the default zero value.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbColumnType
    {
        [Display(Name = "Ключ")]
        Key,
        [Display(Name = "Значение")]
        Value,
        [Display(Name = "Календарь")]
        Calendar,
        [Display(Name = "Показатель")]
        Data,
        [Display(Name = "Измерение")]
        Measure,
        [Display(Name = "Формула")]
        Formula,
        [Display(Name = "Гео")]
        Geo,
    }
}
