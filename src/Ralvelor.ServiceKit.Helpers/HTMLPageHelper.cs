/*
 * Formats values for HTML pages. Numbers for input fields use the invariant culture, while ruble
 * amounts and percentages use the current culture. Russian term labels get the plural word form
 * that DisplayTermText picks, and the nullable overloads return an empty string for null.
 */
using System.Globalization;

namespace Ralvelor.ServiceKit.Helpers
{
    public static class HTMLPageHelper
    {
        /// <summary>
        /// A non-breaking space keeps the ruble sign on the same line as the amount.
        /// </summary>
        public const string rur = "\u00A0₽";

        public static string ToInputString(this decimal? value)
        {
            if (!value.HasValue)
                return "";

            // The invariant culture keeps a dot as the decimal separator whatever the server
            // culture.
            return value?.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToInputString(this decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToYearQuarterString(this DateTime date)
        {
            // Months 1–3 map to quarter 1 and 4–6 to quarter 2, and so on; for May, (5-1)/3+1 = 2.
            return $"{(date.Month - 1) / 3 + 1} кв {date.Year} года";
        }


        public static string DisplayCurrency(this decimal value)
        {
            // N0 rounds to whole units and adds current-culture group separators.
            return value.ToString("N0") + rur;
        }

        public static string DisplayCurrency(this decimal? value)
        {
            if (!value.HasValue)
                return "";

            return value?.ToString("N0") + rur;
        }

        public static string DisplayCurrency(this int value)
        {
            return value.ToString("N0") + rur;
        }

        public static string DisplayPercent(this decimal? value)
        {

            if (!value.HasValue)
                return "";

            return DisplayPercent(value ?? 0, "0.00");
        }

        public static string DisplayPercent(this decimal value, string fmt = "0.00")
        {
            // The input is a fraction, so 0.125 becomes "12.50%" in the invariant culture.
            return (value * 100).ToString(fmt) + "%";
        }
        public static string DisplayPercentNoCalc(this decimal? value)
        {
            if (!value.HasValue)
                return "";

            // Unlike DisplayPercent, the value is already in percent and is not multiplied by 100.
            return $"{value:0.00}%";
        }

        public static string Sortable(this decimal value)
        {
            // Padding to 15 integer digits makes string order match numeric order for non-negative
            // values below 10^15.
            return String.Format("{0:000000000000000.00}", value);
        }

        public static string DisplayTerm(int? termY, int? termM, string def = "")
        {
            String txt = "";

            // Years alone give "3 года " before Trim removes the trailing space; with neither
            // value set, def is returned.
            if (termY.HasValue)
                txt = termY.ToString() + DisplayTermText(termY ?? 0, new[] { " лет", " год", " года" });

            if (txt != "")
                txt += " ";

            if (termM.HasValue)
                txt += termM.ToString() + " мес";


            if (txt == "")
                txt = def;

            return txt.Trim();
        }

        public static string DisplayDayText(int day)
        {
            return day.ToString() + DisplayTermText(day, new[] { " дней", " день", " дня" });
        }

        private static string DisplayTermText(int term, String[] text)
        {
            // Endings 0 and 5–9, and 11–14, take the first form, 1 takes the second, and 2–4 take
            // the third; so 21 gives " год", 12 gives " лет" and 23 gives " года".
            if (term % 10 == 0 || term % 10 >= 5 || (term % 100 >= 11 && term % 100 <= 14))
                return text[0];
            else if (term % 10 == 1)
                return text[1];
            else
                return text[2];
        }

    }
}
