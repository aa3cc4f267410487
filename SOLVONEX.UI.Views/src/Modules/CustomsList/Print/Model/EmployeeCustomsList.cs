/*
 * Holds one employee's month of work for the printed customs list, split by workzone.
 * HasIntersections compares workday parts on the same date, across all zones, and records those
 * whose time ranges overlap in IntersectingItems. When any overlap exists it prunes every zone's
 * Workdays down to just those parts, so calling it changes the data it inspects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.CustomsList.Print.Model
{
    public class EmployeeCustomsList
    {
        public EmployeeCustomsList(CustomsListCalculator parent)
        {
            this.Parent = parent;
            this.EmployeeWorkzones = new List<EmployeeWorkzone>();
            this.Days = new Dictionary<DateTime, Day>();
        }

        /// <summary>
        /// Starts empty; this class neither fills nor reads it.
        /// </summary>
        public Dictionary<DateTime,Day> Days { get; set; }

        public int EmployeeID { get; set; }

        public string EmployeeName { get; set; }

        public int EmployeeNumber { get; set; }

        public string EmployeeSsn { get; set; }

        public List<EmployeeWorkzone> EmployeeWorkzones { get; set; }

        public string Month { get; set; }

        public string Year { get; set; }

        public bool HasIntersections()
        {
            // Only parts with both times, no deviation or leave, regular or additional work, and
            // some planned or additional hours take part; grouping by Day limits comparison to
            // parts on the same date.
            var days = EmployeeWorkzones
                .SelectMany(x => x.Workdays)
                .Where(x => x.WorkStart.HasValue
                        && x.WorkEnd.HasValue
                        && !x.IsDeviation
                        && !x.IsLeaveTaken
                        && (x.IsRegularWork || x.IsAdditionalWork)
                        && (x.WorkHoursAddtional > 0 || x.WorkHoursPlanned > 0))
                .GroupBy(x => x.Day);

            bool found = false;
            // Replaced on every call, so it holds only the latest result.
            IntersectingItems = new HashSet<EmployeeWorkdayPart>();

            foreach (var dayGroup in days)
            {
                // create two seperate arrays with the same key and pair them to find matching items
                var jobs = dayGroup
                    .Select((value, index) => new { value, index })
                    .SelectMany(x => dayGroup.Skip(x.index + 1), (x, y) => Tuple.Create(x.value, y))
                    .Where(x => {
                        var startOne = x.Item1.Day.Add(x.Item1.WorkStart.Value);
                        // Seconds and smaller units are dropped so the ranges are compared to the
                        // minute.
                        startOne = new DateTime(startOne.Year, startOne.Month, startOne.Day, startOne.Hour, startOne.Minute, 0);
                        // An end earlier than the start means the shift runs past midnight, e.g.
                        // 22:00–06:00 ends at 06:00 the next day.
                        var endOne = x.Item1.Day.Add(x.Item1.WorkEnd.Value);
                        // handle nightshift
                        if (endOne < startOne)
                            endOne = endOne.AddDays(1);
                        endOne = new DateTime(endOne.Year, endOne.Month, endOne.Day, endOne.Hour, endOne.Minute, 0);

                        var startTwo = x.Item2.Day.Add(x.Item2.WorkStart.Value);
                        startTwo = new DateTime(startTwo.Year, startTwo.Month, startTwo.Day, startTwo.Hour, startTwo.Minute, 0);
                        var endTwo = x.Item2.Day.Add(x.Item2.WorkEnd.Value);
                        // handle nightshift
                        if (endTwo < startTwo)
                            endTwo = endTwo.AddDays(1);
                        endTwo = new DateTime(endTwo.Year, endTwo.Month, endTwo.Day, endTwo.Hour, endTwo.Minute, 0);

                        // Overlap test: 08:00–12:00 and 11:30–15:00 overlap (08:00 < 15:00 and
                        // 11:30 < 12:00), while 08:00–12:00 and 12:00–16:00 only touch and do not.
                        return startOne < endTwo && startTwo < endOne;
                    }
                ).ToArray();

                if (jobs.Any())
                {
                    found = true;
                    // Both members of each pair are added; the set keeps a part once even if it
                    // overlaps several others.
                    IntersectingItems.AddRange(jobs.Select(x => x.Item1).Union(jobs.Select(x => x.Item2)));
                }
            }

            // filtering
            if (found)
            {
                foreach (var zone in this.EmployeeWorkzones)
                {
                    // Iterates a copy because parts are removed from the same list; parts excluded
                    // by the filter above are removed too.
                    foreach (var workday in zone.Workdays.ToArray())
                    {
                        if (!IntersectingItems.Contains(workday))
                            zone.Workdays.Remove(workday);
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// gets or sets the hash set of intersecting items
        /// </summary>
        public HashSet<EmployeeWorkdayPart> IntersectingItems { get; set; }

        public CustomsListCalculator Parent { get; set; }
    }
}
