/*
 * Parses form text leniently. Each number parser tries the current culture, then ru-RU, then
 * en-US, then the invariant culture, and keeps the first success. NumberStyles.Any allows
 * thousands separators, so the order matters. For example, "1,5" gives 1.5 when the current
 * culture is ru-RU, but it gives 15 when the current culture is en-US. PropertyHelper uses these
 * parsers to convert request fields into property values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class ConvertHelper
    {
        /// <summary>
        /// Returns null when none of the four cultures accepts the value, including for null or
        /// empty input.
        /// </summary>
        public static double? getDouble(String value)
        {
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) == false)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Extension form of the parser above. It returns defaultValue where the nullable version
        /// returns null.
        /// </summary>
        public static double getDouble(this String value, double defaultValue)
        {
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) == false &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) == false)
            {
                return defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Same four-culture order as getDouble. It returns null on failure.
        /// </summary>
        public static decimal? getDecimal(String value)
        {
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) == false)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns defaultValue instead of null when every culture fails.
        /// </summary>
        public static decimal getDecimal(String value, decimal defaultValue)
        {
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("ru-RU"), out result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) == false &&
                decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) == false)
            {
                return defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Only the first submitted value counts. A checkbox's default "on" maps to true and "off"
        /// maps to false. Otherwise "true" or "false" is parsed, ignoring case. No values, or any
        /// other text, gives null.
        /// </summary>
        public static Boolean? getBoolean(KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field)
        {
            if (field.Value.Count == 0)
                return null;

            if (field.Value[0].ToString() == "on")
                return true;
            else if (field.Value[0].ToString() == "off")
                return false;
            else if (Boolean.TryParse(field.Value[0], out var result))
                return result;

            return null;
        }

        /// <summary>
        /// Turns both null and "" into null and returns any other string unchanged.
        /// </summary>
        public static string? AsNullIfEmpty(this string? str)
        {
            if (!string.IsNullOrEmpty(str))
                return str;
            else
                return null;
        }
    }
}
