/*
 * Builds the monthly report pages for one object. For each relevant employee it turns that
 * employee's active work zones and their weekday schedules into one row per planned day. Along the
 * way it applies two-week and once-a-month cycles and per-day hour overrides, then cuts the rows
 * into pages of at most MAX_ROWS_PER_PAGE. With PrintEmptyWorkZones set, it appends a blank
 * one-page table for each unassigned zone and each zone that had no weekday hours. All input is
 * read from the IResultCalculatorParent, and the caller receives a flat list of ResultViewModel
 * pages that carry their own page number and page count.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.ReportingV2.Items;
using SOLVONEX.UI.Views.Modules.ReportingV2.Views;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    public static class ResultCalculator
    {
        /// <summary>
        /// Upper bound of event rows on one page; both paging branches cut the sorted rows into
        /// slices of this size, e.g. 70 rows give pages of 34, 34 and 2.
        /// </summary>
        public const int MAX_ROWS_PER_PAGE = 34;

        /// <summary>
        /// Returns an empty list when the parent has no CurrentMonthSchedule. Object and company
        /// are read from the repository by id, so a missing key throws and ends in the catch block.
        /// </summary>
        public static IList<ResultViewModel> Calculate(IResultCalculatorParent parent)
        {
            var result = new List<ResultViewModel>();
            var dataRepository = parent.DataService.DataRepository;
            var lookupsResult = parent.LookupsResult;
            var schedulingMonthDataResult = parent.MonthScheduleResult;
            var objectId = parent.ObjectID;
            var month = parent.Month;
            var year = parent.Year;
            var logger = parent.Logger;
            var selectedEmployee = parent.SelectedEmployee;
            var printEmptyWorkZones = parent.PrintEmptyWorkZones;
            try
            {
                if (parent.CurrentMonthSchedule != null)
                {
                    var o = dataRepository.C_Objects[objectId];
                    var c = dataRepository.C_Companies[o.C_CompanyID];

                    /// get all days of the selected month
                    var today = new DateTime(year, month, 1);
                    var relatedDays = new List<DateTime>();
                    // Walks from the first of the month until AddDays leaves it, so the list holds
                    // 28 to 31 dates in calendar order.
                    for (DateTime d = today; d.Month == month; d = d.AddDays(1))
                    {
                        relatedDays.Add(d);
                    }

                    /// get relevant employees
                    var employees = parent.RelevantEmployees;
                    // A selected employee narrows the report to that single person; otherwise
                    // every employee in RelevantEmployees is processed.
                    if (selectedEmployee != null && selectedEmployee.Employee != null)
                    {
                        employees = new List<E_Employees>() { selectedEmployee.Employee };
                    }
                    // Collects, across all employees, zones without any weekday schedule that has
                    // HoursTotal; they are printed later as empty tables when PrintEmptyWorkZones
                    // is set, and the set keeps the same zone instance only once.
                    var zonesWithoutSchedule = new HashSet<S_ZoneSchedules>();

                    /// Only print workzones with time
                    foreach (var employee in employees)
                    {
                        var allZones = parent.ActiveWorkZones.Where(x => x.E_EmployeeID == employee.E_EmployeeID).ToList();
                        // A zone counts as planned when at least one of its weekday schedules has
                        // HoursTotal; the remaining zones go to zonesWithoutSchedule.
                        var filteredZones = allZones.Where(x => schedulingMonthDataResult.S_WeekDaySchedules.Any(y => y.S_ZoneScheduleID == x.S_ZoneScheduleID && y.HoursTotal != null)).ToList();

                        if (allZones.Count != filteredZones.Count)
                        {
                            zonesWithoutSchedule.AddRange(allZones.Except(filteredZones));
                        }

                        /// Filter if any zone has not a hour value at planned period
                        if (filteredZones.Any())
                        {
                            // Header shared by all pages of this employee, copied onto each page
                            // by Clone; a missing EmployeeNumber prints as 0.
                            var result_calc = new ResultViewModel()
                            {
                                CompanyName = c.CompanyName,
                                CostUnit = o.CostUnit.ToString(),
                                ObjectName = o.Name,
                                Month = today.ToString("MMM yyyy"),
                                EmployeeName = string.Format("{0}, {1}", employee.LastName, employee.FirstName),
                                EmployeeNumber = employee.EmployeeNumber == null ? "0" : employee.EmployeeNumber.Value.ToString(),
                                IsKeyObject = string.Empty,
                            };

                            // ToDictionary keys the zone's weekday schedules by DayOfWeek and
                            // throws if the zone has two schedules for the same weekday, which
                            // ends the report in the catch block. Dates whose weekday has no
                            // schedule are dropped before the cycle filter.
                            foreach (var zone in filteredZones)
                            {
                                /// group by day of week to get faster access
                                var weekSchedules = schedulingMonthDataResult.S_WeekDaySchedules
                                                                                .Where(x => x.S_ZoneScheduleID == zone.S_ZoneScheduleID)
                                                                                .ToDictionary(x => (DayOfWeek)(x.DayOfWeek));

                                /// Filter for all days that are planed
                                var filteredDays = relatedDays.Where(x => weekSchedules.ContainsKey(x.DayOfWeek))
                                    .ToList();

                                /// if zone exist at all and just planed day of week
                                if (zone.TY_S_WeekCycleID != null && zone.IsCycleEven != null)
                                {
                                    // Zones lacking TY_S_WeekCycleID or IsCycleEven keep every
                                    // scheduled day; cycles other than TwoWeeks and OnceInMonth
                                    // leave isActive false and drop nothing.
                                    WeekCycles cycle = (WeekCycles)zone.TY_S_WeekCycleID;
                                    bool isCycleEven = (bool)zone.IsCycleEven;
                                    short weekOfYear = 0;
                                    if (cycle == WeekCycles.OnceInMonth)
                                    {
                                        // For OnceInMonth the single active week is the first Monday
                                        // of the month whose calendar-week parity matches
                                        // IsCycleEven; First throws when no such Monday exists,
                                        // which ends the whole report in the catch block.
                                        weekOfYear = relatedDays
                                            .Where(x => x.DayOfWeek == DayOfWeek.Monday)
                                            .First(x => x.IsCalendarWeekEven() == isCycleEven)
                                            .CalendarWeekISO();
                                    }

                                    /// Filter for all days that are plannend in that week
                                    foreach (var relatedDay in relatedDays.ToArray())
                                    {
                                        // isActive true means the date is removed from
                                        // filteredDays. For TwoWeeks a date stays only when
                                        // IsCalendarWeekEven() equals IsCycleEven; for OnceInMonth
                                        // only when CalendarWeekISO() equals the week chosen
                                        // above.
                                        var isActive = false;
                                        switch (cycle)
                                        {
                                            case WeekCycles.TwoWeeks:
                                                isActive = relatedDay.IsCalendarWeekEven() != isCycleEven;
                                                break;
                                            case WeekCycles.OnceInMonth:
                                                isActive = relatedDay.CalendarWeekISO() != weekOfYear;
                                                break;
                                        }

                                        if (isActive)
                                        {
                                            filteredDays.Remove(relatedDay);
                                        }
                                    }
                                }

                                /// add EventRow to result
                                foreach (var relatedDay in filteredDays)
                                {
                                    /// search for optional hour value which replace default value
                                    var dSchedule = schedulingMonthDataResult.S_DaySchedules.FirstOrDefault(x => x.S_ZoneScheduleID == zone.S_ZoneScheduleID && x.Day == relatedDay.Day);
                                    // The indexer cannot miss, because filteredDays only holds
                                    // weekdays present in weekSchedules. A date is skipped when it
                                    // has neither override display text nor a weekday HoursTotal.
                                    var wSchedule = weekSchedules[relatedDay.DayOfWeek];
                                    if ((dSchedule == null || String.IsNullOrWhiteSpace(dSchedule.HoursTargetDisplay)) && wSchedule.HoursTotal == null)
                                        continue;

                                    // Day and night breaks are summed, e.g. 0.5 plus 0.25 gives
                                    // 0.75; a sum of zero prints as an empty cell.
                                    double workBreak = 0;
                                    if (wSchedule.WorkBreak != null)
                                    {
                                        workBreak += wSchedule.WorkBreak.Value;
                                    }
                                    if (wSchedule.WorkBreakNight != null)
                                    {
                                        workBreak += wSchedule.WorkBreakNight.Value;
                                    }

                                    // WorkZone takes the zone's Number, WorkStart and WorkEnd keep
                                    // the first five characters of the value's text, and Day is
                                    // padded to two digits so the later string sorts follow
                                    // calendar order.
                                    var z = dataRepository.C_WorkZones[zone.C_WorkZoneID];
                                    // A day override with display text replaces the weekday total.
                                    var row = new EventRow()
                                    {
                                        DayOfWeek = relatedDay.ToString("ddd"),
                                        Day = relatedDay.Day.ToString().PadLeft(2, '0'),
                                        HoursTotal = (dSchedule != null && !String.IsNullOrWhiteSpace(dSchedule.HoursTargetDisplay)) ? dSchedule.HoursTargetDisplay : wSchedule.HoursTotal.Value.ToString(),
                                        WorkBreak = workBreak > 0 ? workBreak.ToString() : string.Empty,
                                        WorkStart = wSchedule.WorkStart == null ? string.Empty : wSchedule.WorkStart.Value.ToString().Substring(0, 5),
                                        WorkEnd = wSchedule.WorkEnd == null ? string.Empty : wSchedule.WorkEnd.Value.ToString().Substring(0, 5),
                                        WorkZone = z.Number.ToString(),

                                    };
                                    result_calc.Events.Add(row);
                                }
                            }

                            // Employees whose planned zones produced no rows get no pages at all.
                            if (result_calc.Events.Any())
                            {
                                /// Split events into pages
                                List<ResultViewModel> tmp_results = new List<ResultViewModel>();
                                // count numbers pages across all zones of this employee and ends
                                // as the employee's page total.
                                int count = 0;
                                // With SummarizeWorkZonesForReport all zones share one run of
                                // pages. Rows sort by padded day, then rows with a start time
                                // before rows without, then start time as text, then zone number
                                // padded to five digits, so "2" sorts before "10".
                                if (o.SummarizeWorkZonesForReport)
                                {
                                    /// One page for all zones
                                    var groups = result_calc.Events
                                        .OrderBy(x => x.Day)
                                        .ThenBy(x => string.IsNullOrWhiteSpace(x.WorkStart))
                                        .ThenBy(x => x.WorkStart)
                                        .ThenBy(x => x.WorkZone.PadLeft(5, '0')).ToList();

                                    for (int i = 0; i < groups.Count; i += MAX_ROWS_PER_PAGE)
                                    {
                                        /// Split per page count
                                        var new_group = result_calc.Clone();
                                        new_group.Page = ++count;
                                        new_group.Events.AddRange(groups.Skip(i).Take(MAX_ROWS_PER_PAGE));
                                        foreach (var pageEvent in new_group.Events)
                                        {
                                            // Within a page, the first row of each day gets
                                            // IsFirst and later rows of that day do not, as long
                                            // as rows start unmarked. Because only the current
                                            // page is checked, a day continuing onto the next page
                                            // is marked again there.
                                            pageEvent.IsFirst = !new_group.Events
                                                .Any(x => x.Day == pageEvent.Day && x.IsFirst);
                                        }
                                        tmp_results.Add(new_group);
                                    }
                                }
                                else
                                {
                                    /// One workzone per page
                                    foreach (var group in result_calc.Events
                                                        .OrderBy(x => x.Day)
                                                        .ThenBy(x => string.IsNullOrWhiteSpace(x.WorkStart))
                                                        .ThenBy(x => x.WorkStart)
                                                        .GroupBy(x => x.WorkZone)
                                                        .OrderBy(x => x.Key.PadLeft(5, '0'))
                                                        .ToList()
                                                        .ToList())
                                    {
                                        // GroupBy keeps the day and start-time order inside each
                                        // zone, and zones are taken in padded-number order.
                                        // Example: zone 2 with 40 rows and zone 10 with 5 rows
                                        // give pages 1 and 2 (34 and 6 rows) for zone 2, then page
                                        // 3 for zone 10.
                                        var events = group.ToList();

                                        for (int i = 0; i < events.Count; i += MAX_ROWS_PER_PAGE)
                                        {
                                            /// Split per page count
                                            var new_group = result_calc.Clone();
                                            new_group.Page = ++count;
                                            new_group.Events.AddRange(events.Skip(i).Take(MAX_ROWS_PER_PAGE));
                                            foreach (var pageEvent in new_group.Events)
                                            {
                                                // Same per-page IsFirst marking as in the summarized
                                                // branch.
                                                pageEvent.IsFirst = !new_group.Events
                                                    .Any(x => x.Day == pageEvent.Day && x.IsFirst);
                                            }
                                            tmp_results.Add(new_group);
                                        }
                                    }
                                }

                                // PageCount can only be set once all pages of the employee exist,
                                // so every page of the employee shows the same total, e.g. 3 in
                                // the example above.
                                foreach (var tmp_result in tmp_results)
                                {
                                    tmp_result.PageCount = count;
                                }
                                result.AddRange(tmp_results);
                            }
                        }
                    }

                    /// print empty table for empty workzone planning
                    if (printEmptyWorkZones)
                    {
                        // Unassigned zones and the zones collected in zonesWithoutSchedule are
                        // merged and then ordered by work zone number padded to five digits.
                        ICollection<S_ZoneSchedules> filteredZones = parent.ActiveWorkZones.Where(x => x.E_EmployeeID == null).ToList();
                        if (zonesWithoutSchedule.Any())
                        {
                            filteredZones.AddRange(zonesWithoutSchedule);
                        }

                        filteredZones = filteredZones.OrderBy(x => dataRepository.C_WorkZones[x.C_WorkZoneID].Number.PadLeft(5, '0')).ToList();
                        foreach (var zone in filteredZones)
                        {
                            /// workzone without employee
                            var z = dataRepository.C_WorkZones[zone.C_WorkZoneID];
                            var employee = "___________________________________";
                            var number = "___________________________________";
                            // Zones taken from zonesWithoutSchedule carry an employee and print
                            // that name and number; unassigned zones or unknown employee ids keep
                            // the underscore placeholders.
                            if (zone.E_EmployeeID != null && dataRepository.E_Employees.ContainsKey(zone.E_EmployeeID.Value))
                            {
                                var e = dataRepository.E_Employees[zone.E_EmployeeID.Value];
                                employee = string.Format("{0}, {1}", e.LastName, e.FirstName);
                                number = e.EmployeeNumber == null ? "0" : e.EmployeeNumber.Value.ToString();
                            }

                            // Each empty table is a single page shown as 1/1, since even 31 blank
                            // rows stay below MAX_ROWS_PER_PAGE.
                            var result_calc = new ResultViewModel()
                            {
                                CompanyName = c.CompanyName,
                                CostUnit = o.CostUnit.ToString(),
                                ObjectName = o.Name,
                                Month = today.ToString("MMM yyyy"),
                                EmployeeName = employee,
                                EmployeeNumber = number,
                                IsKeyObject = string.Empty,
                                Page = 1,
                                PageCount = 1,
                            };

                            // One blank row per day of the month, each marked IsFirst because
                            // every day appears exactly once.
                            foreach (var relatedDay in relatedDays)
                            {
                                result_calc.Events.Add(new EventRow()
                                {
                                    DayOfWeek = relatedDay.ToString("ddd"),
                                    Day = relatedDay.Day.ToString().PadLeft(2, '0'),
                                    HoursTotal = "",
                                    WorkBreak = "",
                                    WorkStart = "",
                                    WorkEnd = "",
                                    WorkZone = z.Number.ToString(),
                                    IsFirst = true,
                                });
                            }

                            result.Add(result_calc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // MessageBox.Show blocks until the user closes it, so the log entry is written
                // afterwards. result keeps the pages already added, so the caller may receive only
                // part of the report.
                ShowError();
                logger.LogError(ex, "[ResultCalculator] error during evaluation of object {ObjectId} in {Month}.{Year}", objectId, month, year);
            }

            return result;
        }

        /// <summary>
        /// Apart from Calculate, so that the calculation itself names no WPF type.
        /// </summary>
        private static void ShowError() => MessageBox.Show("Fehler bei der Auswertung der Daten im angegeben Zeitraum!");
    }
}
