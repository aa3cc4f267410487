using System;
using System.Globalization;

namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class DateExtensions
    {
        private static readonly CultureInfo _GERMAN = CultureInfo.GetCultureInfo("de-DE");

        /// <summary>
        /// Gets the ISO calendar week for dates.
        /// </summary>
        /// <param name="date">Value to calculate the week for.</param>
        /// <returns>ISO CalendarWeek </returns>
        public static short CalendarWeekISO(this DateTime date) {
            // Only the date part counts; the time of day is discarded.
            var value = date.Date;
            // Extend The ISO CalendarWeek algorithm with a custom magic rule.
            //
            // Get the day of week for the date and decide on how far to shift
            // the input. Shifting is done on the algorithm level and not on
            // the actual value, because the output value wants to preserve
            // the given input and producing invalid dates will only work for the
            // algorithm and in case of error the producing data.
            //
            // So instead of setting the date like Sunday = 12 and the it would be CW2012-1
            // it should be CW2013-0 for the given swift. Which is the same like saying
            // the calculation is simulated for Sunday = 15, Monday = 16 .. Wednesday = 18
            // 
            // Day of Seed                     German   // Swift
            // 2012-01-08 00:00:00.000 Sunday   cw 2012  // cw2012-0 
            // 2012-01-09 00:00:00.000 Monday   cw 2013  // cw2013-0 
            // 2012-01-10 00:00:00.000 Tuesday  cw 2013  // cw2013-0 
            // 2012-01-11 00:00:00.000 Wednesday cw 2013 // cw2013-0 
            // 2012-01-12 00:00:00.000 Thursday cw 2013  // cw2013-1 
            // 2012-01-13 00:00:00.000 Friday   cw 2013  // cw2013-1 
            // 2012-01-14 00:00:00.000 Saturday cw 2013  // cw2013-1 
            // 
            // http://de.wikipedia.org/wiki/Woche#Die_ISO-Wochennummer:
            if (value.DayOfWeek >= DayOfWeek.Monday && value.DayOfWeek <= DayOfWeek.Wednesday) {
                // Monday to Wednesday are counted as the same week's Thursday, so the week number
                // is the one of the Thursday-anchored ISO week.
                value += TimeSpan.FromDays(3);
            }
            // Example: 2021-01-01 is a Friday and falls in week 53 of the year before.
            return (short)_GERMAN.Calendar.GetWeekOfYear(value, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static bool IsCalendarWeekEven(this DateTime date)
        {
            // Parity follows the week number alone, so week 53 followed by week 1 gives two odd
            // weeks in a row.
            return (date.CalendarWeekISO() % 2) == 0;
        }

        public static DateTime TrimMilliseconds(this DateTime dt)
        {
            // Kind is not passed on, so the result is always DateTimeKind.Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0);
        }

        public static DateTime TrimSeconds(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 0);
        }
    }
}
