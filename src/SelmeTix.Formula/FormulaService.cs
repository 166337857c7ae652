/*
 * Evaluates spreadsheet-style formulas with NCalc: text starting with "=" is computed, and
 * anything else passes through unchanged. Evaluate handles one formula and adds date functions
 * through an EvaluateFunction handler. EvaluateDataTable computes one formula for every row of a
 * DataTable, binding identifiers to the current row's columns. Evaluation errors do not propagate;
 * their message becomes the value.
 */
using NCalc;
using ServiceKit.Helpers;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelmeTix.Formula
{
    public class FormulaService : IFormulaService
    {
        public object Evaluate(string formula)
        {
            object result;
            // A null formula throws here. Only a leading "=" marks an expression, and TrimStart
            // removes every leading "=", so "==1+1" evaluates as 1+1.
            if (formula.StartsWith('='))
            {
                Expression expression = new Expression(formula.TrimStart('='));
                expression.EvaluateFunction += delegate (string name, FunctionArgs args)
                {
                    // Function names are matched case-insensitively, and a name with no case here
                    // leaves args.Result unset for NCalc to deal with.
                    switch(name.ToLower())
                    {
                        case "getdate":
                        case "today":
                            args.Result = DateTime.Today;
                            break;
                        case "getyear":
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).Year;
                            break;
                        case "getquarter":
                            args.Result = DateTimeHelper.GetQuarter(Convert.ToDateTime(args.Parameters[0].Evaluate()));
                            break;
                        case "getmonth":
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).Month;
                            break;
                        case "bomonth":
                        case "somonth":
                            args.Result = DateTimeHelper.StartOfMonth();
                            break;
                        case "eomonth":
                            args.Result = DateTimeHelper.EndOfMonth();
                            break;
                        case "addmonths":
                            // AddMonths clamps the day to the length of the target month, so day
                            // 31 moved into a 30-day month becomes day 30.
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).AddMonths(Convert.ToInt32(args.Parameters[1].Evaluate()));
                            break;
                        case "addyears":
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).AddYears(Convert.ToInt32(args.Parameters[1].Evaluate()));
                            break;
                        case "prevmonth":
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).AddMonths(-1);
                            break;
                        case "prevyear":
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).AddYears(-1);
                            break;
                        case "datetimetostr":
                            // The fixed en-US culture makes month and day names in the output
                            // English, whatever the server culture is.
                            CultureInfo nfi = new CultureInfo("en-US");
                            args.Result = Convert.ToDateTime(args.Parameters[0].Evaluate()).ToString(args.Parameters[1].Evaluate().ToString(), nfi);
                            break;
                    }
                };
                try
                {
                    result = expression.Evaluate();
                }
                catch (Exception e)
                {
                    // Callers get the error text as the result and cannot tell it apart from a
                    // string value.
                    result = e.Message ?? "";
                }
            }
            else
            {
                result = formula;
            }
            return result;
        }
        public void EvaluateDataTable(DataTable datatable, DataColumn column, string formula)
        {
            // Unlike Evaluate, a formula without "=" leaves the table untouched, and the target
            // column is not added.
            if (!formula.StartsWith('='))
                return;
            string columnName = column.ColumnName;
            if (!datatable.Columns.Contains(columnName))
            {
                // An existing column with the same name is reused instead of the given column.
                datatable.Columns.Add(column);
            }

            DataRow currentRow = null;
            // Dots in column names (after a name that begins with a letter) are swapped for
            // underscores before parsing and swapped back on lookup, so "Sales.Total" maps to
            // Sales_Total and back while a number such as 1.2 stays a number; a column name that
            // really contains "_" would not be found.
            Expression expression = new Expression(Regex.Replace(formula.TrimStart('='), @"(?<=\b[\p{L}_]\w*)\.", "_"));
            // The handler closes over currentRow, so each identifier resolves against whichever
            // row the loop set last. Names with no matching column are left unset.
            expression.EvaluateParameter += delegate (string name, ParameterArgs args)
            {
                string cleanName = name.Replace("_", ".");
                if (datatable.Columns[cleanName] != null)
                {
                    args.Result = currentRow[cleanName];
                }
            };
            foreach (DataRow row in datatable.Rows)
            {
                // This must be set before Evaluate, because the one parsed expression is reused
                // for every row.
                currentRow = row;
                try
                {
                    row[columnName] = expression.Evaluate();
                }
                catch (Exception e)
                {
                    row[columnName] = e.Message ?? "";
                }
            }
        }
    }
}
