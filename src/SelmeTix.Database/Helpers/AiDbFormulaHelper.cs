using SelmeTix.Database.Model;

namespace SelmeTix.Database.Helpers;

/// <summary>
/// How a formula column behaves when a dataset is grouped.
/// </summary>
public static class AiDbFormulaHelper
{
   /// <summary>
   /// Computed from the group's rows: maximum, minimum, opening and closing balance.
   /// </summary>
   public static bool CalcWhenGrouping(AiDbFormula formula)
   {
      return formula is AiDbFormula.Value_Max or AiDbFormula.Value_Min
         or AiDbFormula.Value_OpeningBalance or AiDbFormula.Value_ClosingBalance;
   }

   /// <summary>
   /// Summed over the group: the previous-year and previous-month values.
   /// </summary>
   public static bool Grouping(AiDbFormula formula)
   {
      return formula is AiDbFormula.Value_PrevYear or AiDbFormula.Value_PrevMonth;
   }
}
