/*
 * Extension methods that add derived columns to an IAiDbDataSet's DataTable and fill them row by
 * row, mostly through AiDbCalculator.Evaluate. The calendar-based methods find the dataset's
 * Calendar-type Scheme column. From it they derive year, month number and month name columns, or
 * append date-shifted rows that carry previous-year values. The Calculate*Value methods fill one
 * aggregate row from a set of source rows. CalculateFormulaValue chooses sum, max, min, opening or
 * closing balance from the column's formula type. Values can only be written to columns that
 * already exist in the table, so each filler first adds its columns when they are absent.
 */
using SelmeTix.Database;
using SelmeTix.Database.Calculation;
using SelmeTix.Database.Model;
using SelmeTix.Helpers;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Diagnostics;
using System.Globalization;

namespace SelmeTix.Database.Helpers;

public static class AiDbDataSetHelper
{
   public const string __CALENDAR_TABLE = "Calendar";

   /// <summary>
   /// Derived calendar columns are named with the Calendar prefix, giving "Calendar.Year",
   /// "Calendar.MonthNo" and "Calendar.Month"; AddCalendarColumns creates them and
   /// CalculateRowCalendar fills them.
   /// </summary>
   public const string __YEAR_NAME = __CALENDAR_TABLE + ".Year";
   public const string __MONTH_NUMBER = __CALENDAR_TABLE + ".MonthNo";
   public const string __MONTH_NAME = __CALENDAR_TABLE + ".Month";


   /// <summary>
   /// Adds the selector's value for every row; an empty dataset gives 0, and any exception from the
   /// selector propagates.
   /// </summary>
   public static double Sum(this IAiDbDataSet dataset, Func<DataRow, double> selector)
   {
      double r = 0;
      foreach (var row in dataset)
         r += selector(row);
      return r;
   }



   /// <summary>
   /// Добавляет расчетную колонку в дата-сет. 
   /// </summary>
   /// <param name="dataset"></param>
   /// <param name="formula"></param>
   private static void AddFormulaColumn(this IAiDbDataSet dataset, AiDbFormulaContainer formula)
   {
      // Only the DataTable gets the column, not the Scheme; an existing column of that name is
      // kept as it is, so repeated calls add nothing.
      if (!dataset.DataTable.Columns.Contains(formula.CalculatedColumn.Name))
      {
         dataset.DataTable.Columns.Add(formula.CalculatedColumn.GetColumn(formula.ColumnDataType));
      }
   }

   public static void CalculateRowFormula(this IAiDbDataSet dataset, AiDbFormulaContainer formula)
   {
      // Unlike GetCalendarField, this lookup also accepts calculated Calendar columns.
      var calendarField = dataset.Scheme.FirstOrDefault(r => r.ColumnType == AiDbColumnType.Calendar);
      string? calendarName = calendarField?.Name;

      // The column is added even when no calendar column exists or the formula type matches
      // neither case below; it then stays empty.
      AddFormulaColumn(dataset, formula);

      switch (formula.FormulaType)
      {
         // год из даты
         case AiDbFormula.Date_Year:
            // Errors are ignored per row, so a row whose date is DBNull or not convertible keeps
            // its previous value and the loop goes on.
            if (calendarField is not null)
               AiDbCalculator.Evaluate(dataset,
                  (r) => r[formula.CalculatedColumn.Name] = Convert.ToDateTime(r[calendarName]).Year, true);
            break;

         // месяц из даты
         case AiDbFormula.Date_Month:
            if (calendarField is not null)
               AiDbCalculator.Evaluate(dataset,
                  (r) => r[formula.CalculatedColumn.Name] = Convert.ToDateTime(r[calendarName]).Month, true);
            break;
      }
   }




   public static void CalculateDatasetFormulas(this IAiDbDataSet dataset,
         List<AiDbFormulaContainer> formulas)
   {
      var timer = new Stopwatch();
      timer.Start();
      // The GUID prefix lets one call's trace lines be told apart from overlapping calls; each
      // line shows milliseconds elapsed since the start.
      string traceName = $"{Guid.NewGuid()} CalculateDatasetFormulas {dataset.Name}";
      dataset.Database.logger.LogTrace($"{traceName} start - {timer.ElapsedMilliseconds}ms");


      AiDbColumn? calendarField = dataset.Scheme.FirstOrDefault(r => r.ColumnType == AiDbColumnType.Calendar);
      string? calendarName = calendarField?.Name;

      // Only previous-year formulas that name a source column are handled, and none at all when
      // the dataset has no calendar column; in that case only the start and finish lines are
      // logged.
      var calcCalendar = formulas.Where(r => calendarField is not null && r.FormulaType == AiDbFormula.Value_PrevYear
            && !String.IsNullOrEmpty(r.FormulaAttr)).ToList();
      if (calcCalendar.Any())
      {
         // Calendar fields calculation
         foreach (var f in calcCalendar)
         {
            // Columns are added before calendarClone is built, since rows of both datasets are
            // then written under these names, which the DataRow indexer rejects when absent.
            AddFormulaColumn(dataset, f);
         }

         dataset.Database.logger.LogTrace($"{traceName} AddFormulaColumn - {timer.ElapsedMilliseconds}ms");


         var calendarClone = new AiDbDataSet(dataset);

         dataset.Database.logger.LogTrace($"{traceName} AddFormulaColumn - AiDbDataSet - {timer.ElapsedMilliseconds}ms");

         // Original rows get 0 in each previous-year column, while clone rows take the current
         // value of the FormulaAttr column through AsDouble; neither call ignores errors, so one
         // failing row aborts the whole method.
         foreach (var f in calcCalendar)
         {
            AiDbCalculator.Evaluate(dataset,
               (r) => r[f.CalculatedColumn.Name] = 0);

            AiDbCalculator.Evaluate(calendarClone,
               (r) => r[f.CalculatedColumn.Name] = r.AsDouble(f.FormulaAttr));
         }

         dataset.Database.logger.LogTrace($"{traceName} Evaluate calculated - {timer.ElapsedMilliseconds}ms");

         // Shifting the clone's dates forward one year makes a value recorded in year Y show up as
         // the previous-year figure on the same day of Y+1; errors are ignored here, so rows whose
         // date fails to convert keep it.
         AiDbCalculator.Evaluate(calendarClone,
            (r) => r[calendarName] = Convert.ToDateTime(r[calendarName]).AddYears(1), true);

         dataset.Database.logger.LogTrace($"{traceName} Evaluate calendar - {timer.ElapsedMilliseconds}ms");


         // Every plain Data column of the clone that is not any formula's output is zeroed, so the
         // appended rows add nothing to current-year totals and carry only previous-year values.
         foreach (var column in calendarClone.Scheme
               .Where(r => r.ColumnType == AiDbColumnType.Data &&
                     !(formulas.Select(x => x.CalculatedColumn.Name)).ToList().Contains(r.Name)))
         {
            AiDbCalculator.Evaluate(calendarClone,
               r => r[column.Name] = 0);
         }
         dataset.Database.logger.LogTrace($"{traceName} Evaluate ordinary - {timer.ElapsedMilliseconds}ms");

         // ImportRow copies each clone row into the original table. Worked example: a row in March
         // of year Y with Sales 100 and a PrevYear formula on Sales keeps PrevYear 0 and gains a
         // companion row in March of Y+1 with Sales 0 and PrevYear 100, doubling the row count.
         foreach (DataRow r in calendarClone.DataTable.Rows)
         {
            dataset.DataTable.ImportRow(r);
         }
         dataset.Database.logger.LogTrace($"{traceName} ImportRow - {timer.ElapsedMilliseconds}ms");
      }

      dataset.Database.logger.LogTrace($"{traceName} finish - {timer.ElapsedMilliseconds}ms");
   }




   /// <summary>
   /// Returns the first Calendar-type Scheme column that is not calculated, or null when there is
   /// none.
   /// </summary>
   internal static AiDbColumn? GetCalendarField(this IAiDbDataSet dataset)
   {
      return dataset.Scheme.FirstOrDefault(r => r.ColumnType == AiDbColumnType.Calendar && !r.IsCalculated);
   }

   /// <summary>
   /// Разделяет календарь для осей времени
   /// </summary>
   /// <param name="dataset"></param>
   public static void CalculateRowCalendar(this IAiDbDataSet dataset, bool onlyCurrentYear = false)
   {
      if (GetCalendarField(dataset) == null)
         return;

      string calendarName = GetCalendarField(dataset).Name;

      // Колонки календаря
      AddCalendarColumns(dataset);

      // Errors are ignored per row, and null or DBNull dates are skipped. With onlyCurrentYear
      // set, rows from any year other than today's leave the three columns unfilled. A row dated
      // in March of year Y gets Year Y, MonthNo 3 and the full month name.
      AiDbCalculator.Evaluate(dataset, (r) =>
      {
         if (r[calendarName] != null && r[calendarName] != DBNull.Value)
         {
            DateTime dt = Convert.ToDateTime(r[calendarName]);
            if (!onlyCurrentYear || dt.Year == DateTime.Today.Year)
            {
               r[__YEAR_NAME] = dt.Year;
               r[__MONTH_NUMBER] = dt.Month;
               // The month name always uses ru-RU culture, whatever the thread's current culture.
               r[__MONTH_NAME] = dt.ToString("MMMM", new CultureInfo("ru-RU")); //вывод полного названия месяца 
            }
         }
      }, true);
   }

   /// <summary>
   /// Разделяет календарь для осей времени
   /// </summary>
   /// <param name="dataset"></param>
   public static void AddCalendarColumns(this IAiDbDataSet dataset)
   {
      // Each title is reused from a Scheme entry of the same name when one exists, otherwise the
      // name serves as title; the new entries are calculated Measures, so GetCalendarField never
      // picks them.
      AddCalendarColumn(dataset, new AiDbColumn()
      {
         Name = __YEAR_NAME,
         Title = dataset.Scheme.FirstOrDefault(r => r.Name == __YEAR_NAME)?.Title ?? __YEAR_NAME,
         ColumnType = AiDbColumnType.Measure,
         DbType = AiDbType.Integer,
         IsCalculated = true
      });

      AddCalendarColumn(dataset, new AiDbColumn()
      {
         Name = __MONTH_NUMBER,
         Title = dataset.Scheme.FirstOrDefault(r => r.Name == __MONTH_NUMBER)?.Title ?? __MONTH_NUMBER,
         ColumnType = AiDbColumnType.Measure,
         DbType = AiDbType.Integer,
         IsCalculated = true
      });

      AddCalendarColumn(dataset, new AiDbColumn()
      {
         Name = __MONTH_NAME,
         Title = dataset.Scheme.FirstOrDefault(r => r.Name == __MONTH_NAME)?.Title ?? __MONTH_NAME,
         ColumnType = AiDbColumnType.Measure,
         DbType = AiDbType.String,
         IsCalculated = true
      });

   }



   private static void AddCalendarColumn(this IAiDbDataSet dataset, AiDbColumn column)
   {
      if (!dataset.DataTable.Columns.Contains(column.Name))
      {
         dataset.DataTable.Columns.Add(column.GetColumn());
      }
      // Table and Scheme are checked separately, so a column present in only one is added to the
      // other; an existing Scheme entry is left untouched.
      if (!dataset.Scheme.Any(r => r.Name == column.Name))
      {
         dataset.Scheme.Add(column);
      }
   }


   /// <summary>
   /// Sums the column into itself, because source and target share column.Name.
   /// </summary>
   internal static void CalculateSumValue(this IAiDbDataSet dataset, IEnumerable<DataRow> item, DataRow row, AiDbColumn column)
   {
      _AggregateColumnToColumn(dataset, item, row, column);
   }


   /// <summary>
   /// Sums srcColumnName over item, skipping DBNull, and writes the total to row[column.Name];
   /// values 2, DBNull and 5 give 7, and an empty item gives 0. Integer columns sum as Int64 and
   /// Double columns as double, while any other DbType leaves row unchanged.
   /// </summary>
   private static void _AggregateColumnToColumn(this IAiDbDataSet dataset, IEnumerable<DataRow> item, DataRow row, AiDbColumn column, string? srcColumnName = null)
   {
      if (srcColumnName == null)
         srcColumnName = column.Name;

      // Conversion errors, a missing column or an Int64 overflow in Sum go to _logging, and the
      // target keeps its previous value.
      try
      {
         switch (column.DbType)
         {
            case AiDbType.Integer:
               row[column.Name] = item
                  .Where(r => r[srcColumnName] != DBNull.Value)
                  .Sum(r => Convert.ToInt64(r[srcColumnName]));
               break;
            case AiDbType.Double:
               row[column.Name] = item
                  .Where(r => r[srcColumnName] != DBNull.Value)
                  .Sum(r => Convert.ToDouble(r[srcColumnName]));
               break;
         }
      }
      catch (Exception ex)
      {
         _logging(ex);
      }
   }



   internal static void CalculateMaxValue(this IAiDbDataSet dataset, IGrouping<string, DataRow> item, DataRow row, AiDbColumn column)
   {
      // Without a formula container there is no source column, so the row is left as is.
      if (column.FormulaContainer == null)
         return;

      try
      {
         switch (column.DbType)
         {
            case AiDbType.Integer:
               // Max reads the FormulaAttr column without skipping DBNull; a DBNull value or an
               // empty group throws, which is caught and leaves the target unchanged.
               row[column.Name] = item.Max(r => Convert.ToInt64(r[column.FormulaContainer.FormulaAttr]));
               break;
            case AiDbType.Double:
               row[column.Name] = item.Max(r => Convert.ToDouble(r[column.FormulaContainer.FormulaAttr]));
               break;
         }
      }
      catch (Exception ex)
      {
         _logging(ex);
      }
   }

   /// <summary>
   /// Mirrors CalculateMaxValue with Min, with the same DBNull and empty-group behaviour.
   /// </summary>
   internal static void CalculateMinValue(this IAiDbDataSet dataset, IGrouping<string, DataRow> item, DataRow row, AiDbColumn column)
   {
      if (column.FormulaContainer == null)
         return;

      try
      {
         switch (column.DbType)
         {
            case AiDbType.Integer:
               row[column.Name] = item.Min(r => Convert.ToInt64(r[column.FormulaContainer.FormulaAttr]));
               break;
            case AiDbType.Double:
               row[column.Name] = item.Min(r => Convert.ToDouble(r[column.FormulaContainer.FormulaAttr]));
               break;
         }
      }
      catch (Exception ex)
      {
         _logging(ex);
      }
   }



   internal static void CalculateFormulaValue(this IAiDbDataSet dataset, IGrouping<string, DataRow> item, DataRow row, AiDbColumn column)
   {
      if (column.FormulaContainer == null)
         return;

      // Types accepted by AiDbFormulaHelper.CalcWhenGrouping are handled in this branch; any such
      // type other than the four cases below writes nothing.
      if (AiDbFormulaHelper.CalcWhenGrouping(column.FormulaContainer.FormulaType))
      {
         switch (column.FormulaContainer.FormulaType)
         {
            case AiDbFormula.Value_Max:
               CalculateMaxValue(dataset, item, row, column);
               break;
            case AiDbFormula.Value_Min:
               CalculateMinValue(dataset, item, row, column);
               break;
            case AiDbFormula.Value_OpeningBalance:
               if (GetCalendarField(dataset) is not null)
               {
                  string calendarName = GetCalendarField(dataset).Name;
                  // Rows are matched on the string form of their calendar value, so all rows
                  // sharing the earliest date are summed from FormulaAttr; dates d1 (10), d1 (5)
                  // and d2 (7) give an opening balance of 15 and a closing balance of 7.
                  var sdtOpening = item.OrderBy(r => r[calendarName])
                                       .FirstOrDefault()?[calendarName].ToString();
                  _AggregateColumnToColumn(dataset,
                     item.Where(r => r[calendarName].ToString() == sdtOpening),
                     row, column, column.FormulaContainer.FormulaAttr);
               }
               break;
            case AiDbFormula.Value_ClosingBalance:
               if (GetCalendarField(dataset) is not null)
               {
                  string calendarName = GetCalendarField(dataset).Name;
                  var sdtClosing = item.OrderByDescending(r => r[calendarName])
                                       .FirstOrDefault()?[calendarName].ToString();
                  _AggregateColumnToColumn(dataset,
                     item.Where(r => r[calendarName].ToString() == sdtClosing),
                     row, column, column.FormulaContainer.FormulaAttr);
               }
               break;
         }
      }
      else
      if (AiDbFormulaHelper.Grouping(column.FormulaContainer.FormulaType))
      {
         // Grouping and Custom types are plain sums of the column's own name rather than of
         // FormulaAttr.
         _AggregateColumnToColumn(dataset, item, row, column);
      }
      else
      if (column.FormulaContainer.FormulaType == AiDbFormula.Custom)
      {
         _AggregateColumnToColumn(dataset, item, row, column);
      }
   }


   private static void _logging(Exception ex)
   {
   }
}
