using System;
using System.Globalization;

namespace SelmeTix.Helpers;

/// <summary>
/// Cell values turned into text: a key that sorts as text in value order, and a display text.
/// </summary>
public static class DataValueHelpers
{
   /// <summary>
   /// Numbers become fixed-width digits ("1" and the value for zero and above, "0" and 10^19 plus
   /// the value below zero), so text order is numeric order; dates become yyyy-MM-dd HH:mm:ss;
   /// null and DBNull become "".
   /// </summary>
   public static string ToSortable(this object value)
   {
      switch (value)
      {
         case null:
         case DBNull:
            return "";
         case DateTime date:
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
         case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
            try
            {
               decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
               return number < 0
                  ? "0" + (10000000000000000000m + number).ToString("0000000000000000000.000000", CultureInfo.InvariantCulture)
                  : "1" + number.ToString("0000000000000000000.000000", CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
               return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            }
         default:
            return value.ToString() ?? "";
      }
   }

   /// <summary>
   /// A "{0:...}" pattern goes through string.Format, a bare format such as "N2" through
   /// IFormattable; without a format, or for a value that cannot format, the plain text.
   /// </summary>
   public static string DataValueFormat(this object value, string format)
   {
      if (value == null || value == DBNull.Value)
         return "";
      if (string.IsNullOrEmpty(format))
         return value.ToString() ?? "";
      if (format.Contains("{0"))
         return string.Format(format, value);
      if (value is IFormattable formattable)
         return formattable.ToString(format, CultureInfo.CurrentCulture);
      return value.ToString() ?? "";
   }
}
