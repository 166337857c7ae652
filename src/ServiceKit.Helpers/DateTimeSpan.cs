/*
 * Holds the calendar difference between two dates as years, months, days and time-of-day parts,
 * and the struct cannot be changed after construction. CompareDates starts at the earlier date and
 * runs a three-phase state machine. It counts whole years, then whole months, then whole days,
 * each time adding one more unit until the next step would pass the later date. The remainder
 * under a day becomes the hour, minute, second and millisecond parts.
 */
using System;

namespace ServiceKit.Helpers
{
/***
* Взято тут: https://codereview.stackexchange.com/questions/178415/calculate-the-difference-in-months-between-2-given-dates
*/

    public struct DateTimeSpan
    {
        public int Years { get; }
        public int Months { get; }
        public int Days { get; }
        public int Hours { get; }
        public int Minutes { get; }
        public int Seconds { get; }
        public int Milliseconds { get; }

        public DateTimeSpan(int years, int months, int days, int hours, int minutes, int seconds, int milliseconds)
        {
            Years = years;
            Months = months;
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Milliseconds = milliseconds;
        }

        /// <summary>
        /// Controls the loop in CompareDates, which ends when the phase reaches Done.
        /// </summary>
        private enum Phase { Years, Months, Days, Done }

        public static DateTimeSpan CompareDates(DateTime date1, DateTime date2)
        {
            // Swapping guarantees date1 <= date2, so argument order never makes the counts
            // negative.
            if (date2 < date1)
            {
                var sub = date1;
                date1 = date2;
                date2 = sub;
            }

            DateTime current = date1;
            int years = 0;
            int months = 0;
            int days = 0;

            Phase phase = Phase.Years;
            DateTimeSpan span = new DateTimeSpan();
            // AddYears and AddMonths clamp the day to the target month's length, so the starting
            // day is kept here to restore it later.
            int officialDay = current.Day;

            while (phase != Phase.Done)
            {
                switch (phase)
                {
                    case Phase.Years:
                        // Each test adds years+1 to the fixed start rather than stepping one year
                        // at a time, so a clamped day never builds up. Landing exactly on date2
                        // still counts as a full year.
                        if (current.AddYears(years + 1) > date2)
                        {
                            phase = Phase.Months;
                            current = current.AddYears(years);
                        }
                        else
                        {
                            years++;
                        }
                        break;
                    case Phase.Months:
                        if (current.AddMonths(months + 1) > date2)
                        {
                            phase = Phase.Days;
                            current = current.AddMonths(months);
                            // From 29 Feb 2020 to 30 Apr 2021, the years phase lands on 28 Feb
                            // 2021. Months count 2 and reach 28 Apr, which moves to 29 Apr because
                            // April has that day. The days phase then counts 1, giving 1 year, 2
                            // months and 1 day.
                            if (current.Day < officialDay && officialDay <=
                                DateTime.DaysInMonth(current.Year, current.Month))
                                current = current.AddDays(officialDay - current.Day);
                        }
                        else
                        {
                            months++;
                        }
                        break;
                    case Phase.Days:
                        if (current.AddDays(days + 1) > date2)
                        {
                            current = current.AddDays(days);
                            // The remainder is under one day, so only its hour, minute, second and
                            // millisecond parts are taken.
                            var timespan = date2 - current;
                            span = new DateTimeSpan(years, months, days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
                            phase = Phase.Done;
                        }
                        else
                        {
                            days++;
                        }
                        break;
                }
            }

            return span;
        }
    }
}
