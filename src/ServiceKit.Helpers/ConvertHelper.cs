/*
 * Provides lenient conversions from text to numbers and from form fields to booleans. The number
 * parsers try the current culture, then ru-RU, then en-US, then the invariant culture, and return
 * the first success, so the current culture decides how ambiguous text is read. Each parser has a
 * nullable form and a form that substitutes a caller-supplied default. A string extension turns
 * empty text into null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Extensions.Primitives;

namespace ServiceKit.Helpers
{
    public static class ConvertHelper
    {
        public static double? getDouble(string value)
        {
            double result;
            // NumberStyles.Any allows currency symbols, group separators, exponents, parentheses
            // and surrounding whitespace. Null or empty text fails every attempt. Under an en-US
            // current culture, "1,5" is accepted with the comma as a group separator and gives 15,
            // so ru-RU is never tried; under ru-RU it gives 1.5.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            // Null is returned only after all four cultures have rejected the text.
            return null;
        }

        /// <summary>
        /// Uses the same culture chain as the nullable overload and differs only in the fallback
        /// value.
        /// </summary>
        public static double getDouble(string value, double defaultValue)
        {
            double result;
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// This is the decimal counterpart of the double parser. Text whose value is outside
        /// decimal's range fails in every culture.
        /// </summary>
        public static decimal? getDecimal(string value)
        {
            decimal result;
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        public static decimal getDecimal(string value, decimal defaultValue)
        {
            decimal result;
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            else if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            // The default is used when every culture fails, including when the value is null.
            return defaultValue;
        }

        // Это преобразование из параметра форм (объект StringValues)
        // https://stackoverflow.com/questions/29919321/convert-string-to-bool-but-also-allowing-for-an-on-or-off
        // https://stackoverflow.com/questions/26824516/what-is-stringvalues-in-asp-net-core
        public static bool? getBoolean(KeyValuePair<string, StringValues> field)
        {
            // A key with no submitted values gives null rather than false.
            if (field.Value.Count == 0)
            {
                return null;
            }
            // Only the first value is checked. The comparison is exact and case-sensitive, so "ON"
            // falls through to TryParse, which rejects it.
            if (field.Value[0].ToString() == "on") // Для обработки checkbox'а. Маркер on устанавливает http request. 
            {
                return true;
            }
            if (field.Value[0].ToString() == "off")
            {
                return false;
            }
            bool boolValue;
            // Boolean.TryParse accepts "true" or "false" in any case, with surrounding whitespace.
            // Anything else, such as "1" or "yes", ends in null.
            if (Boolean.TryParse(field.Value[0], out boolValue))
            {
                return boolValue;
            }
            return null;
        }

        /// <summary>
        /// Only null and "" become null; whitespace-only strings are returned unchanged. Because
        /// this is an extension method, it can be called on a null reference.
        /// </summary>
        public static string AsNullIfEmpty(this string str)
        {
            return String.IsNullOrEmpty(str) ? null : str;
        }
    }
}
