/*
 * Static helpers for shift calculations: splitting a working time span into hours inside and
 * outside the daily 05:00–22:00 window, resolving codes of the form "VT 12+3", and rounding to two
 * decimals. The overloads that take manualAdvice skip the time-based split whenever a manual value
 * is present. Both splitting methods anchor the times to today's date and treat an end earlier
 * than the start as falling on the next day.
 */
using SOLVONEX.SharedLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLVONEX.UI.Views.Modules.Common.Scheduling
{
    public static class Calculations
    {
        public static double? GetHoursExceptNightTime(TimeSpan? workStartTime, TimeSpan? workEndTime)
        {
            if (workStartTime != null && workEndTime != null)
            {
                DateTime today = DateTime.Now.Date;
                DateTime start = today.Add(workStartTime.Value);
                DateTime end = today.Add(workEndTime.Value);
                // A start after the end means the shift crosses midnight: 20:00–02:00 becomes
                // today 20:00 to tomorrow 02:00, while equal times give an empty span and hence
                // null.
                if (workStartTime.Value > workEndTime.Value)
                    end = end.AddDays(1);
                // The second window on the next day catches the morning part of a shift that
                // crosses midnight; e.g. 22:00–06:00 overlaps only tomorrow 05:00–06:00, giving 1
                // hour.
                DateRange dayTime = new DateRange(today.AddHours(5), today.AddHours(22));
                DateRange nextMorning = new DateRange(today.AddHours(5).AddDays(1), today.AddHours(22).AddDays(1));
                DateRange workTime = new DateRange(start, end);

                var intersect1 = DateRange.Intersect(dayTime, workTime);
                var intersect2 = DateRange.Intersect(nextMorning, workTime);
                double work = 0;
                if (intersect1 != null) work += (intersect1.Value.Diff ?? TimeSpan.Zero).TotalHours;
                if (intersect2 != null) work += (intersect2.Value.Diff ?? TimeSpan.Zero).TotalHours;

                // No overlap yields null, not 0.
                if (work > 0)
                    return work;
                else
                    return null;
            }
            else
            {
                return null;
            }
        }

        public static double? GetHoursExceptNightTime(double? hoursTotal, double? manualAdvice, TimeSpan? workStart, TimeSpan? workEnd)
        {
            // With a manual value, all of hoursTotal counts as outside the night; the night
            // overload returns null in the same case.
            if (manualAdvice != null)
            {
                return hoursTotal;
            }
            else
            {
                return GetHoursExceptNightTime(workStart, workEnd);
            }
        }

        public static double? GetHoursInNightTime(TimeSpan? workStartTime, TimeSpan? workEndTime)
        {
            if (workStartTime != null && workEndTime != null)
            {
                DateTime today = DateTime.Now.Date;
                DateTime start = today.Add(workStartTime.Value);
                DateTime end = today.Add(workEndTime.Value);
                if (workStartTime.Value > workEndTime.Value)
                    end = end.AddDays(1);
                DateRange nightTimeToday = new DateRange(today.AddHours(5), today.AddHours(22));
                DateRange dayTimenextMorning = new DateRange(today.AddHours(5).AddDays(1), today.AddHours(22).AddDays(1));
                DateRange period = new DateRange(start, end);

                var intersect1 = DateRange.Intersect(nightTimeToday, period);
                var intersect2 = DateRange.Intersect(dayTimenextMorning, period);
                // Night hours are the total span minus its overlap with both 05:00–22:00 windows:
                // 20:00–02:00 is 6 hours minus 2 (20:00–22:00), leaving 4; 22:00–06:00 is 8 minus
                // 1, leaving 7.
                double work = (end - start).TotalHours;
                if (intersect1 != null) work -= (intersect1.Value.Diff ?? TimeSpan.Zero).TotalHours;
                if (intersect2 != null) work -= (intersect2.Value.Diff ?? TimeSpan.Zero).TotalHours;

                if (work > 0)
                    return work;
                else
                    return null;
            }
            else
            {
                return null;
            }
        }

        public static double? GetHoursInNightTime(double? manualAdvice, TimeSpan? workStart, TimeSpan? workEnd)
        {
            if (manualAdvice != null)
            {
                return null;
            }
            else
            {
                return GetHoursInNightTime(workStart, workEnd);
            }
        }

        /// <summary>
        /// Accepts "VT" followed by one or more numbers, each with at most one trailing capital
        /// letter, joined by "+" or "," with optional spaces.
        /// </summary>
        private static readonly Regex _VT_REGEX = new Regex(@"^VT\s*(\d+[A-Z]{0,1})(\s*[+,]\s*(\d+[A-Z]{0,1}))*$", RegexOptions.Compiled);
        public static HashSet<string> ResolveVT(string input)
        {
            HashSet<string> result = new HashSet<string>();
            if (!string.IsNullOrWhiteSpace(input))
            {
                // Upper-casing first lets "vt 3a" match as "VT 3A".
                string checkVT = input.ToUpper().Trim();
                if (checkVT.StartsWith("VT"))
                {
                    Match match = _VT_REGEX.Match(checkVT);
                    if (match != null && match.Success)
                    {
                        // Group 1 holds the first number and group 3 captures each following one;
                        // "VT 12A+3, 4" yields {12A, 3, 4}, and a repeat such as "VT 3+3" yields
                        // just {3}.
                        result.Add(match.Groups[1].Value);
                        if (match.Groups[3].Captures.Count > 0)
                        {
                            foreach (Capture cap in match.Groups[3].Captures)
                            {
                                result.Add(cap.Value);
                            }
                        }
                    }
                }
            }
            // Blank or non-matching input gives an empty set, never null.
            return result;
        }

        /// <summary>
        /// Two decimals with halves rounded away from zero: 2.345m becomes 2.35 and -2.345m becomes
        /// -2.35; the double overload works on the binary value, so its halves may not be exact.
        /// </summary>
        public static double Round(double dValue)
        {
            return Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
        }
        public static decimal Round(decimal dValue)
        {
            return Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
        }
    }
}
