using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Data.Model.Common;

/// <summary>
/// Explicit numbers fix each member's integer value. Renumbering changes the meaning of any value
/// stored as a number.
/// </summary>
public enum AttributeType
{
    /// <summary>
    /// Целое
    /// </summary>
    [Display(Name = "Целое")]
    Integer = 0,
    /// <summary>
    /// Строка
    /// </summary>
    [Display(Name = "Строка")]
    String = 1,
    /// <summary>
    /// Вещественное
    /// </summary>
    [Display(Name = "Вещественное")]
    Double = 2,
    /// <summary>
    /// Дата
    /// </summary>
    [Display(Name = "Дата")]
    Date = 3,
    /// <summary>
    /// Дата и время
    /// </summary>
    [Display(Name = "Дата и время")]
    DateTime = 4,
}
