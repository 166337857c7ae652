/*
 * Runs an action on each row of an IAiDbDataSet; with IgnoreError set, a row whose action throws
 * is skipped and the loop goes on, otherwise the exception propagates.
 */
using System.Data;
using SelmeTix.Database.Helpers;
using SelmeTix.Database.Model;

namespace SelmeTix.Database.Calculation;

internal static class AiDbCalculator
{
   internal static void Evaluate(this IAiDbDataSet dataset, Action<DataRow> action, bool IgnoreError = false)
   {
      foreach (var row in dataset)
      {
         try
         {
            action(row);
         }
         catch (Exception)
         {
            if (!IgnoreError)
            {
               throw;
            }
         }
      }
   }
}
