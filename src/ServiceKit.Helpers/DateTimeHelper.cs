/*
 * Provides calendar extensions for week, month and quarter boundaries, month differences, parsing
 * with a fallback, min and max, and a readable elapsed-time string. PassedFrom hands the calendar
 * breakdown to DateTimeSpan.CompareDates against the current local time, and _NullIfZero removes
 * units that are zero. The overloads without a date argument work from DateTime.Today.
 */
using System;
using System.Linq;

namespace ServiceKit.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Получить начало нужной недели
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="startOfWeek"></param>
        /// <returns></returns>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Adding 7 keeps the left operand non-negative, because C#'s % keeps the sign of the
            // dividend. With a Monday start, Wednesday (3) gives (7+2)%7=2, so two days back.
            // Sunday (0) gives (7-1)%7=6, which goes back to the previous Monday.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            // Taking .Date drops the time of day, so the result is midnight.
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Получить начало недели. Начало недели - понедельник
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DateTime StartOfWeek(this DateTime dt)
        {
            return dt.StartOfWeek(DayOfWeek.Monday);
        }

        // Возвращает первый день текущего месяца
        public static DateTime StartOfMonth()
        {
            return DateTime.Today.StartOfMonth();
        }

        // Возвращает первый день месяца указанной даты
        public static DateTime StartOfMonth(this DateTime dt)
        {
            // The time of day is dropped, and the result's Kind is Unspecified whatever dt.Kind
            // was.
            return new DateTime(dt.Year, dt.Month, 1);
        }

        /// <summary>
        /// Метод возвращает последний день текущего месяца
        /// </summary>
        /// <returns></returns>
        public static DateTime EndOfMonth()
        {
            return DateTime.Today.EndOfMonth();
        }

        /// <summary>
        /// Метод возвращает последний момент месяца указанной даты
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DateTime EndOfMonth(this DateTime dt)
        {
            // For any date in February 2024, this goes to 1 March 00:00 and subtracts 1 ms, giving
            // 29 February 23:59:59.999. A <= comparison therefore covers the whole last day to the
            // millisecond.
            return dt.StartOfMonth().AddMonths(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// Определение квартала по дате.
        /// Взято с https://stackoverflow.com/questions/42738046/calculating-date-quarter-in-c-sharp/42738164
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int GetQuarter(this DateTime date)
        {
            // Integer division maps months 1–3 to 1, 4–6 to 2, and so on. March gives (3+2)/3=1,
            // April gives 6/3=2, and December gives 14/3=4.
            return (date.Month + 2) / 3;
        }

        public static int GetYear(this DateTime date)
        {
            return date.Year;
        }

        private static int? _NullIfZero(int value)
        {
            // PassedFrom filters out the null entries, so units that are zero do not appear in the
            // text.
            return value != 0 ? value : (int?)null;
        }

        /// <summary>
        /// Возвращает количество лет/месяцев/дней/часов/минут с указанной даты
        /// </summary>
        /// <param name="dtSince"></param>
        /// <returns></returns>
        public static string PassedFrom(this DateTime? dtSince)
        {
            if (!dtSince.HasValue)
            {
                // A missing date gives an empty string, not an error.
                return "";
            }

            return PassedFrom(dtSince.GetValueOrDefault());
        }

        /// <summary>
        /// Возвращает количество лет/месяцев/дней/часов/минут с указанной даты
        /// </summary>
        /// <param name="dtSince"></param>
        /// <returns></returns>
        public static string PassedFrom(this DateTime dtSince)
        {
            // CompareDates puts the two dates in order itself, so a dtSince in the future also
            // gives a positive breakdown. Seconds and milliseconds are never shown.
            var span = DateTimeSpan.CompareDates(dtSince, DateTime.Now);
            var parts = new (int? Value, string Unit)[]
            {
                (_NullIfZero(span.Years), "г."), (_NullIfZero(span.Months), "мес."), (_NullIfZero(span.Days), "дн."),
                (_NullIfZero(span.Hours), "ч."), (_NullIfZero(span.Minutes), "мин.")
            };
            // A span of 1 year, 0 months, 3 days, 0 hours and 5 minutes gives "1 г. 3 дн. 5 мин.".
            // Under one minute, every part is null and the result is an empty string.
            return string.Join(" ", parts.Where(p => p.Value.HasValue).Select(p => $"{p.Value} {p.Unit}"));
        }

        /// <summary>
        /// Определение разницы между датами в месяцах
        /// Взято с https://codereview.stackexchange.com/questions/178415/calculate-the-difference-in-months-between-2-given-dates
        /// </summary>
        /// <param name="d2"></param>
        /// <param name="d1"></param>
        /// <returns></returns>
        public static int DiffMonths(this DateTime d2, DateTime d1)
        {
            // TimeSpan.Days truncates to whole days, and 365.25/12 is 30.4375 days.
            // Convert.ToInt32 rounds to the nearest integer, with ties going to even. 45 days
            // gives 1.48, which becomes 1; 46 days gives 1.51, which becomes 2. The result is
            // negative when d1 is later than d2.
            return Convert.ToInt32(d2.Subtract(d1).Days / (365.25 / 12));
        }

        /// <summary>
        /// Конвертирует дату если это возможно, иначе возвращает дату по умолчанию
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static DateTime TryParseDef(string filter, DateTime def)
        {
            DateTime resDate;
            // DateTime.TryParse uses the current culture, and null or unparsable text returns def.
            if (DateTime.TryParse(filter, out resDate))
            {
                return resDate;
            }
            return def;
        }

        /// <summary>
        /// Возвращает большую дату
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static DateTime Max(DateTime date1, DateTime date2)
        {
            // When the two values are equal, both Max and Min return date2. The comparison uses
            // ticks only and ignores Kind.
            return date1 > date2 ? date1 : date2;
        }

        /// <summary>
        /// Возвращает меньшую дату
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static DateTime Min(DateTime date1, DateTime date2)
        {
            return date1 < date2 ? date1 : date2;
        }
    }
}
