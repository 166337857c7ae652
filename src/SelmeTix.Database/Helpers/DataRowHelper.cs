using System.Data;
using Ralvelor.ServiceKit.Helpers;
using SelmeTix.Helpers;

namespace SelmeTix.Database.Helpers;

public static class DataRowHelper
{
   /// <summary>
   /// Привести значение колонки к int
   /// </summary>
   /// <param name="row"></param>
   /// <param name="column"></param>
   /// <returns></returns>
   public static int AsInt(this DataRow row, string column)
   {
      // Null or DBNull gives 0; other values that cannot be converted throw.
      if (row[column] == null || row[column] == DBNull.Value)
         return 0;
      else
         return Convert.ToInt32(row[column]);
   }

   /// <summary>
   /// Привести значение колонки к double
   /// </summary>
   /// <param name="row"></param>
   /// <param name="column"></param>
   /// <returns></returns>
   public static double AsDouble(this DataRow row, string column)
   {
      // Any failure, including an unknown column, gives 0 instead of an exception.
      try
      {
         if (row[column] == DBNull.Value)
            return 0;
         else
            return row[column].ToString().getDouble(0);
      }
      catch (System.Exception)
      {
         return 0;
      }
   }

   /// <summary>
   /// Привести значение колонки к string
   /// </summary>
   /// <param name="row"></param>
   /// <param name="column"></param>
   /// <returns></returns>
   public static string AsString(this DataRow row, string column)
   {
      return Convert.ToString(row[column]);
   }

   public static string AsString(this DataRow row, string column, string def)
   {
      // Convert.ToString returns an empty string for DBNull, so def applies only to a null result.
      return Convert.ToString(row[column]) ?? def;
   }

   public static string AsStringForCompare(this DataRow row, string column, string def = "")
   {
      // Dates are turned into yyyy-MM-dd so that comparisons ignore the time and culture.
      if (row[column].GetType() == typeof(DateTime))
         return Convert.ToDateTime(row[column]).ToString("yyyy-MM-dd") ?? def;

      return Convert.ToString(row[column]) ?? def;
   }


   /// <summary>
   /// Привести значение колонки к значению, которое можно сортировать как строки. ToSortable(Int) + ToSortable(Double) + Date(yyyy-MM-dd)
   /// </summary>
   /// <param name="row"></param>
   /// <returns></returns>
   public static string AsSortable(this DataRow row, string column)
   {
      try
      {
         // DataType.Name is the short type name (Int32), so this branch does not fire and the
         // general ToSortable path is used.
         if (row.Table.Columns[column].DataType.Name == "System.Int32")
            return Convert.ToInt32(row[column]).ToSortable();
      }
      catch
      {
         return "Error";
      }
      return row[column].ToSortable();
   }


   /// <summary>
   /// Returns null instead of throwing when the column is absent.
   /// </summary>
   public static object? SafeGetValue(this DataRow row, string column)
   {
      if (row.Table.Columns.Contains(column))
         return row[column];
      else
         return null;
   }
}
