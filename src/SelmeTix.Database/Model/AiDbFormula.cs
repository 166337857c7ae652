/*
 * Numbers the formula kinds, each with a Russian Display label. Values are explicit, so stored
 * numbers stay stable if members are reordered: None is 0, Custom is 1, date parts start at
 * 100001, previous-period values at 200001, extremes at 1000001, and period balances at 1100001.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Database.Model
{
    public enum AiDbFormula
    {
        [Display(Name = "Не определено")]
        None = 0,

        // Пользовательская формула
        [Display(Name = "Строковая формула")]
        Custom = 1,

        [Display(Name = "Дата: Год")]
        Date_Year = 100001,
        [Display(Name = "Дата: Месяц")]
        Date_Month = 100002,

        [Display(Name = "Показатель: Предыдущий год")]
        Value_PrevYear = 200001,
        [Display(Name = "Показатель: Предыдущий месяц")]
        Value_PrevMonth = 200002,

        [Display(Name = "Показатель: Максимум")]
        Value_Max = 1000001,
        [Display(Name = "Показатель: Минимум")]
        Value_Min = 1000002,

        [Display(Name = "Показатель: Значение на конец периода")]
        Value_ClosingBalance = 1100001,
        [Display(Name = "Показатель: Значение на начало периода")]
        Value_OpeningBalance = 1100002
    }
}
