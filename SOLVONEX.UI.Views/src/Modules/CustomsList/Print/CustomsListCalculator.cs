/*
 * Builds one employee's customs list for a month: one entry per scheduled work zone, each holding
 * dated work parts with times, hours and breaks. Calculate stores its inputs on the instance and
 * then runs CreateBill, CalculateWorkzones and CalculateWorkDays in that order, because each step
 * reads what the step before put on the bill. CalculateWorkDays checks every zone's calendar days
 * against the weekday schedules, day schedules, cycles and holidays it is given. VT hours from a
 * day's SubstituteAddition are first queued across all zones and only placed afterwards, per day:
 * into gaps between the timed parts on that day, after the last of them, or at the start time of
 * the referenced zone's weekday schedule. That start time is read from the database and cached on
 * the instance.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.CustomsList.Print.Model;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using Microsoft.Data.SqlClient;
using Itenso.TimePeriod;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace SOLVONEX.UI.Views.Modules.CustomsList.Print
{
    /// <summary>
    /// Inputs are kept as public properties so the private steps and EmployeeCustomsList, which
    /// gets this instance in CreateBill, can read them; the VT time cache lives as long as the
    /// instance, so it also spans several Calculate calls on the same object.
    /// </summary>
    public class CustomsListCalculator
    {
        public IConfigService ConfigService { get; set; }
        public IDataRepository DataRepository { get; set; }
        public E_Employees Employee { get; set; }
        public short Month { get; set; }
        public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }
        public short Year { get; set; }

        /// <summary>
        /// One queued VT request per zone and day whose day schedule has a positive
        /// SubstituteAddition and a reason that resolves to zones; the second phase of
        /// CalculateWorkDays turns it into one or more dated parts in TargetWorkzone.
        /// </summary>
        private class VtItem
        {
            public DateTime Day { get; set; }
            public EmployeeWorkzone TargetWorkzone { get; set; }
            public EmployeeWorkdayPart TargetWorkday { get; set; }
            public double VtHours { get; set; }
            /// <summary>
            /// Zone numbers returned by Calculations.ResolveVT for the reason text; when no timed
            /// part exists that day, each non-blank entry is looked up as a work zone number.
            /// </summary>
            public HashSet<string> VtZones { get; set; }

            // Aspekte des Schichtzeitmodells
            public S_ZoneSchedules ZoneSchedule { get; set; }
            /// <summary>
            /// Month schedule that scopes the database lookup in ResolveVtBeginEndTime.
            /// </summary>
            public int S_MonthScheduleID { get; set; }
            public bool IsPublicHoliday { get; set; }
        }

        private readonly Dictionary<string, VtInfo> _vtTimeCache = new Dictionary<string, VtInfo>(); // Key = "vorlage;MonID;dayOfWeek"

        /// <summary>
        /// Weekday shift times of a referenced zone, read by ResolveVtBeginEndTime; the caller adds
        /// the dated start and the request it belongs to, so the earliest candidate can be traced
        /// back to its request.
        /// </summary>
        private class VtInfo
        {
            public TimeSpan WorkStart{ get; set;}
            public TimeSpan WorkEnd{ get; set;}
            public double? WorkBreak{ get; set;}
            public double? WorkBreakNight{ get; set;}
            public DateTime StartDateTime { get; set; }
            public DateTime EndDateTime { get; set; }
            public string VtSource { get; set; }
            public VtItem VtItem { get; set; }
        }

        /// <summary>
        /// Entry point; the stored properties are overwritten on each call, so an instance serves
        /// one employee and month at a time, and the returned bill holds the zone entries with
        /// their Workdays filled.
        /// </summary>
        public EmployeeCustomsList Calculate(E_Employees employee, short month, short year, ISchedulingMonthDataResult schedulingMonthDataResult, IDataRepository dataRepository, IConfigService configService)
        {
            Employee = employee;
            Month = month;
            Year = year;
            SchedulingMonthDataResult = schedulingMonthDataResult;
            DataRepository = dataRepository;
            ConfigService = configService;

            EmployeeCustomsList bill = CreateBill();

            CalculateWorkzones(bill);
            CalculateWorkDays(bill);

            return bill;
        }

        /// <summary>
        /// Two phases. The first walks each zone entry's calendar days, decides whether a day has a
        /// regular shift, extra hours or craft additions, drops parts ruled out by cycle,
        /// limitation, discharge, deviation or holiday rules, and queues VT requests. The second
        /// places the queued VT hours per day against the timed parts of all zones, so it must run
        /// after every zone has been processed.
        /// </summary>
        private void CalculateWorkDays(EmployeeCustomsList bill)
        {
            Dictionary<int, S_CraftTypes> cTypes = DataRepository.S_CraftTypes;

            List<VtItem> vtItemToResolve = new List<VtItem>();

            foreach (var employeeWorkzone in bill.EmployeeWorkzones)
            {
                // A fresh part for every calendar day of the bill, sorted by date; only parts that
                // pass the checks below are added to the zone's Workdays.
                List<EmployeeWorkdayPart> workdayPartList = bill.Days.Keys.OrderBy(x => x.Date).Select(x => new EmployeeWorkdayPart(employeeWorkzone) { Day = x }).ToList();

                // Single throws unless exactly one schedule matches, so every zone entry made by
                // CalculateWorkzones needs its zone schedule and month schedule in the loaded
                // result.
                S_ZoneSchedules zoneSchedule = SchedulingMonthDataResult.S_ZoneSchedules.Single(x => x.S_ZoneScheduleID == employeeWorkzone.ZoneScheuduleID);
                S_MonthSchedules monthSchedule = SchedulingMonthDataResult.S_MonthSchedules.Single(x => x.S_MonthScheduleID == zoneSchedule.S_MonthScheduleID);

                C_Objects cObject = DataRepository.C_Objects[monthSchedule.C_ObjectID];
                C_Companies cCompany = DataRepository.C_Companies[cObject.C_CompanyID];

                List<S_WeekDaySchedules> weekDaySchedules = SchedulingMonthDataResult.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID).ToList();
                Dictionary<DateTime, S_DaySchedules> daySchedules = SchedulingMonthDataResult.S_DaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID).ToDictionary(x => x.Date);

                // Only weekdays with positive planned hours count as regular days; the key is the
                // stored DayOfWeek number cast to the enum, where Sunday is 0.
                Dictionary<DayOfWeek, S_WeekDaySchedules> weekdayScheduleHoursTotal = weekDaySchedules.Where(x => x.HoursTotal > 0).ToDictionary(x => (DayOfWeek)x.DayOfWeek);

                TY_S_WeekCycles cycle = (zoneSchedule.TY_S_WeekCycleID != null) ? DataRepository.TY_S_WeekCycles[(short)zoneSchedule.TY_S_WeekCycleID] : null;

                int firstCalendarWeek = 0;

                // For the once-a-month cycle, the active week is the week number (from
                // CalendarWeekISO) of the first Monday in the month whose IsCalendarWeekEven
                // equals IsCycleEven; only days with that same week number can carry regular work.
                if (zoneSchedule.IsCycleEven != null && cycle != null && cycle.TY_S_WeekCycleID == (short)WeekCycles.OnceInMonth)
                {
                    firstCalendarWeek = workdayPartList.OrderBy(x => x.Day).Where(x => x.Day.DayOfWeek == DayOfWeek.Monday && x.Day.IsCalendarWeekEven() == zoneSchedule.IsCycleEven).First().Day.CalendarWeekISO();
                }

                foreach (var workdayPart in workdayPartList)
                {
                    // The object's federal state is used when set, otherwise the company's; the
                    // flag is also copied into a local that the holiday rules further down read.
                    workdayPart.IsPublicHoliday = HolidayCalculator.GetDayType(workdayPart.Day, DataRepository, cObject.TY_COM_FederalStateID ?? cCompany.TY_COM_FederalStateID, cObject.C_ObjectID, out HolidayInformation holidayInformation, false) == DayType.PublicHoliday;

                    bool isPublicHoliday = workdayPart.IsPublicHoliday;

                    // Days after the limitation date or the discharge date produce nothing at all
                    // for this zone: no day part, no craft additions and no VT request.
                    if (zoneSchedule.LimitationDate != null)
                    {
                        if (workdayPart.Day > zoneSchedule.LimitationDate.Value.Date)
                        {
                            continue;
                        }
                    }

                    if (zoneSchedule.DischargeDate != null)
                    {
                        if (workdayPart.Day > zoneSchedule.DischargeDate.Value.Date)
                        {
                            continue;
                        }
                    }

                    bool withDayOfWeek = weekdayScheduleHoursTotal.ContainsKey(workdayPart.Day.DayOfWeek);
                    bool isPartIsFound = false;

                    // A cycle only filters when the zone schedule has a parity set; with a
                    // two-week cycle, days in weeks of the other parity lose their regular shift,
                    // and other cycle types filter nothing here.
                    if (cycle != null && zoneSchedule.IsCycleEven != null)
                    {
                        bool isCycleSkipped = false;

                        switch ((WeekCycles)cycle.TY_S_WeekCycleID)
                        {
                            case WeekCycles.TwoWeeks:
                                isCycleSkipped = workdayPart.Day.IsCalendarWeekEven() != (bool)zoneSchedule.IsCycleEven;
                                break;
                            case WeekCycles.OnceInMonth:
                                isCycleSkipped = workdayPart.Day.CalendarWeekISO() != firstCalendarWeek;
                                break;
                            default:
                                break;
                        }

                        if (isCycleSkipped)
                        {
                            withDayOfWeek = false;
                        }
                    }

                    // The regular part takes its times from the weekday schedule; the stored break
                    // is day break plus night break, e.g. 0.5 plus 0.25 gives 0.75.
                    if (withDayOfWeek)
                    {
                        S_WeekDaySchedules weekdaySchedule = weekdayScheduleHoursTotal[workdayPart.Day.Date.DayOfWeek];

                        workdayPart.WorkHoursPlanned = (double)weekdaySchedule.HoursTotal;

                        workdayPart.IsRegularWork = true;
                        workdayPart.WorkStart = weekdaySchedule.WorkStart;
                        workdayPart.WorkEnd = weekdaySchedule.WorkEnd;
                        workdayPart.WorkBreak = (weekdaySchedule.WorkBreak ?? 0) + (weekdaySchedule.WorkBreakNight ?? 0);

                        isPartIsFound = true;
                    }

                    bool daySchedulesFound = false;

                    S_DaySchedules daySchedule = daySchedules.ContainsKey(workdayPart.Day) ? daySchedules[workdayPart.Day] : null;

                    if (daySchedule != null)
                    {
                        // Only additions with positive hours and a craft type count;
                        // daySchedulesFound then means the day has craft addition parts of its
                        // own.
                        List<S_DayAdditionDetails> dayAdditions = SchedulingMonthDataResult.S_DayAdditionDetails.Where(x => x.S_DayScheduleID == daySchedule.S_DayScheduleID && x.HoursTotal > 0 && x.S_CraftTypeID != null).ToList();
                        daySchedulesFound = dayAdditions.Count > 0;

                        // Any deviation short name other than "P" marks the day as a deviation,
                        // and "U" also marks it as leave taken.
                        if (daySchedule.TY_S_HoursRealDeviationID != null)
                        {
                            var hrd = DataRepository.TY_S_HoursRealDeviations[(short)daySchedule.TY_S_HoursRealDeviationID];

                            workdayPart.IsDeviation = hrd.ShortName != "P";
                            workdayPart.IsLeaveTaken = hrd.ShortName == "U";
                        }

                        // A positive SubstituteAddition marks the day as extra work with those
                        // hours, even when there is no regular shift.
                        if (daySchedule.SubstituteAddition > 0)
                        {
                            isPartIsFound = true;

                            workdayPart.IsAdditionalWork = true;
                            workdayPart.WorkHoursAddtional = (double)daySchedule.SubstituteAddition;
                        }

                        // VT requests are only raised on non-deviation days whose reason text
                        // resolves to at least one zone; the part is flagged and the request
                        // queued, because placing the hours depends on the parts of every zone on
                        // that day.
                        if (workdayPart.IsAdditionalWork && !workdayPart.IsDeviation && !string.IsNullOrWhiteSpace(daySchedule.SubstituteReason))
                        {
                            HashSet<string> vt = Calculations.ResolveVT(daySchedule.SubstituteReason);

                            if (vt.Any())
                            {
                                workdayPart.HasVt = true;
                                workdayPart.Hint = " [O]";

                                vtItemToResolve.Add(new VtItem
                                {
                                    Day = workdayPart.Day,
                                    TargetWorkzone = employeeWorkzone,
                                    TargetWorkday = workdayPart,
                                    VtHours = (double)daySchedule.SubstituteAddition,
                                    VtZones = vt,

                                    // Übernimm die relevanten Daten des Zeitmodells
                                    ZoneSchedule = zoneSchedule,
                                    S_MonthScheduleID = zoneSchedule.S_MonthScheduleID,
                                    IsPublicHoliday = isPublicHoliday
                                });

                                // A day with no regular shift and no craft additions is not added
                                // itself; its hours show up only through the parts the VT phase
                                // creates.
                                if (!workdayPart.IsRegularWork && !daySchedulesFound && workdayPart.IsAdditionalWork)
                                {
                                    isPartIsFound = false;
                                }
                            }
                        }

                        // A negative SubstituteAddition shortens the found shift by that many
                        // hours, e.g. WorkEnd 16:00 with -1.5 becomes 14:30; the planned hours
                        // stay unchanged.
                        if (isPartIsFound && daySchedule.SubstituteAddition < 0)
                        {
                            if (workdayPart.WorkEnd != null)
                            {
                                workdayPart.WorkEnd = workdayPart.WorkEnd.Value.Add(TimeSpan.FromHours((double)daySchedule.SubstituteAddition));
                            }
                        }

                        bool additionsEqualScheduleWorkday = true;

                        // For jumper zones, craft additions are left out on deviation days, and on
                        // public holidays unless the day schedule carries the deviation "P"; for
                        // other zones they are always added.
                        if (zoneSchedule.IsJumper == true)
                        {
                            if (workdayPart.IsDeviation)
                            {
                                additionsEqualScheduleWorkday = false;
                            }
                            else if (isPublicHoliday)
                            {
                                if (daySchedule.TY_S_HoursRealDeviationID != null)
                                {
                                    var hrd = DataRepository.TY_S_HoursRealDeviations[(short)daySchedule.TY_S_HoursRealDeviationID];

                                    if (hrd.ShortName != "P")
                                    {
                                        additionsEqualScheduleWorkday = false;
                                    }
                                }
                                else
                                {
                                    additionsEqualScheduleWorkday = false;
                                }
                            }
                        }

                        if (additionsEqualScheduleWorkday)
                        {
                            // Each craft addition becomes its own part in the zone, with its own
                            // times and break and the craft short name as hint, whether or not the
                            // day part itself is kept.
                            foreach (var dayAdditionDetail in dayAdditions)
                            {
                                employeeWorkzone.Workdays.Add(new EmployeeWorkdayPart(employeeWorkzone)
                                {
                                    IsAdditionalWork = true,
                                    WorkHoursAddtional = (double)dayAdditionDetail.HoursTotal,
                                    Day = workdayPart.Day,
                                    Hint = dayAdditionDetail.S_CraftTypeID != null ? " (" + cTypes[(int)dayAdditionDetail.S_CraftTypeID].ShortName + ")" : "",
                                    WorkStart = dayAdditionDetail.BeginTime,
                                    WorkEnd = dayAdditionDetail.EndTime,
                                    IsPublicHoliday = isPublicHoliday,
                                    WorkBreak = (dayAdditionDetail.WorkBreak ?? 0) + (dayAdditionDetail.WorkBreakNight ?? 0)
                                });
                            }
                        }
                    }

                    // When craft additions exist, a day part that has only extra work is dropped,
                    // because the addition parts already cover that day.
                    if (daySchedulesFound && !workdayPart.IsRegularWork && workdayPart.IsAdditionalWork)
                    {
                        isPartIsFound = false;
                    }

                    // On public holidays, a regular part, or an extra part in a jumper zone, is
                    // kept only when the day schedule has the deviation "P".
                    if (isPublicHoliday)
                    {
                        if (workdayPart.IsRegularWork || (workdayPart.IsAdditionalWork && (zoneSchedule.IsJumper ?? false)))
                        {
                            if (daySchedule == null || daySchedule.TY_S_HoursRealDeviationID == null || DataRepository.TY_S_HoursRealDeviations[(short)daySchedule.TY_S_HoursRealDeviationID].ShortName != "P")
                            {
                                isPartIsFound = false;
                            }
                        }
                    }

                    if (isPartIsFound)
                    {
                        employeeWorkzone.Workdays.Add(workdayPart);
                    }
                }
            }

            {
                // Second phase: VT requests from all zones are handled per day, so they can be
                // fitted around every timed part on that day.
                foreach (var dayGroup in vtItemToResolve.GroupBy(x => x.Day))
                {
                    var groupList = dayGroup.ToList();

                    // Collects the timed parts of all zones for the day; parts without a start or
                    // an end play no role in placement.
                    List<EmployeeWorkdayPart> workDayPartList = bill.EmployeeWorkzones.SelectMany(x => x.Workdays).Where(x => x.Day == dayGroup.Key && x.WorkStart != null && x.WorkEnd != null).ToList();

                    // Schon Workday-Part für den Tag?
                    foreach (var workDay in workDayPartList)
                    {
                        // Absolute times are built here because the first phase sets only time of
                        // day; an end before the start means the shift runs past midnight, e.g.
                        // 22:00 to 06:00 ends at 06:00 the next day.
                        workDay.StartDateTime = workDay.Day.Date + (TimeSpan)workDay.WorkStart;
                        workDay.EndDateTime = workDay.Day.Date + (TimeSpan)workDay.WorkEnd;

                        if (workDay.StartDateTime > workDay.EndDateTime)
                        {
                            workDay.EndDateTime = workDay.EndDateTime.AddDays(1);  // Über Mitternacht
                        }
                    }

                    // With no timed part on the day, the earliest start among the referenced
                    // zones' weekday schedules anchors the first request; a zone whose lookup
                    // fails or finds no times is just left out.
                    if (workDayPartList.Count == 0)
                    {
                        var restored = new List<VtInfo>();

                        foreach (var vtItem in groupList)
                        {
                            foreach (var workZone in vtItem.VtZones)
                            {
                                if (!string.IsNullOrWhiteSpace(workZone))
                                {
                                    VtInfo beginEndTime = ResolveVtBeginEndTime(workZone, vtItem.S_MonthScheduleID, vtItem.Day.DayOfWeek);

                                    if (beginEndTime != null)
                                    {
                                        beginEndTime.VtSource = workZone;
                                        beginEndTime.VtItem = vtItem;
                                        beginEndTime.StartDateTime = vtItem.Day.Date + beginEndTime.WorkStart;

                                        restored.Add(beginEndTime);
                                    }
                                }
                            }
                        }

                        // OrderBy is stable, so when starts are equal, the request and zone queued
                        // first win.
                        VtInfo earliest = restored.OrderBy(x => x.StartDateTime).FirstOrDefault();

                        if (earliest != null)
                        {
                            var vtItem = earliest.VtItem;

                            var part = new EmployeeWorkdayPart(vtItem.TargetWorkzone)
                            {
                                IsAdditionalWork = true,
                                Day = vtItem.Day,
                                HasVt = true,
                                IsPublicHoliday = vtItem.IsPublicHoliday,
                                Hint = $" VT {string.Join(", ", vtItem.VtZones)} [S]",
                                StartDateTime = earliest.StartDateTime,
                                WorkHoursAddtional = vtItem.VtHours,
                                WorkStart = earliest.StartDateTime.TimeOfDay,
                            };

                            double workBreakOffset = 0;

                            // Parts over 6 hours get a half-hour break when they have none yet,
                            // and the end moves by that break; e.g. 7 h from 06:00 ends at 13:30.
                            if (vtItem.VtHours > 6 && part.WorkBreak <= 0)
                            {
                                part.WorkBreak = .5;
                                workBreakOffset = .5;
                            }

                            part.EndDateTime = earliest.StartDateTime.Add(TimeSpan.FromHours(vtItem.VtHours + workBreakOffset));
                            part.WorkEnd = part.EndDateTime.TimeOfDay;

                            vtItem.TargetWorkzone.Workdays.Add(part);
                            workDayPartList.Add(part);

                            // The anchored request is removed, so the block below places only the
                            // day's other requests, using this new part as reference.
                            groupList.Remove(vtItem);
                        }
                    }

                    // Each remaining request first fills gaps between the day's parts in time
                    // order, then puts any rest right after the latest-ending part; new parts join
                    // the list, so later requests see the space already taken.
                    if (workDayPartList.Count > 0)
                    {
                        foreach (var vtItem in groupList)
                        {
                            workDayPartList = workDayPartList.OrderBy(x => x.StartDateTime).ThenBy(x => x.EndDateTime).ToList();

                            double restVtHours = vtItem.VtHours;

                            if (workDayPartList.Count > 1)
                            {
                                // Gaps are searched only within the span from the earliest start
                                // to the latest end of the existing parts, since the same
                                // collection is passed as the limits.
                                var tcExisting = new TimePeriodCollection(workDayPartList.Select(x => new TimeInterval(x.StartDateTime, x.EndDateTime)));// gegeben
                                var tcGap = new TimeGapCalculator<TimeRange>(new TimeCalendar());

                                var gaps = tcGap.GetGaps(tcExisting, tcExisting);

                                if (gaps != null && gaps.Any())
                                {
                                    foreach (var gap in gaps.OrderBy(x => x.Start))
                                    {
                                        TimeSpan temp = gap.Duration;

                                        // Gap length is cut to whole minutes and rounded to two
                                        // decimals of hours; e.g. a gap from 10:00 to 11:40 gives
                                        // 1.67, so a 3 h request places 1.67 here and keeps 1.33.
                                        double availableGap = Math.Round(new TimeSpan(temp.Days, temp.Hours, temp.Minutes, 0, 0).TotalHours,2,MidpointRounding.AwayFromZero);
                                        if (availableGap > 0)
                                        {
                                            double chunk = Math.Min(restVtHours, availableGap);

                                            restVtHours -= chunk;

                                            var part = new EmployeeWorkdayPart(vtItem.TargetWorkzone)
                                            {
                                                IsAdditionalWork = true,
                                                IsPublicHoliday = vtItem.IsPublicHoliday,
                                                Day = vtItem.Day,
                                                HasVt = true,
                                                Hint = $" VT {string.Join(", ", vtItem.VtZones)} [L]",
                                                WorkHoursAddtional = chunk,
                                                StartDateTime = gap.Start,
                                                WorkStart = gap.Start.TimeOfDay,
                                            };

                                            double workBreakOffset = 0;

                                            if (chunk > 6 && part.WorkBreak <= 0)
                                            {
                                                part.WorkBreak = .5;
                                                workBreakOffset = .5;
                                            }

                                            part.EndDateTime = part.StartDateTime.Add(TimeSpan.FromHours(chunk + workBreakOffset));
                                            part.WorkEnd = part.EndDateTime.TimeOfDay;

                                            vtItem.TargetWorkzone.Workdays.Add(part);
                                            workDayPartList.Add(part);
                                        }

                                        // Once the request is fully placed, the remaining gaps and
                                        // the end block are skipped.
                                        if (restVtHours <= 0)
                                        {
                                            break;
                                        }
                                    }
                                }

                                if (restVtHours <= 0)
                                {
                                    continue;
                                }
                            }

                            // 3. Nach letztem Block (Rest-VT)
                            if (restVtHours > 0)
                            {
                                // With a single part there are no gaps, so the whole request goes
                                // here; e.g. an existing part from 06:00 to 14:00 plus 3 h of VT
                                // gives 14:00 to 17:00.
                                var last = workDayPartList.OrderByDescending(x => x.EndDateTime).FirstOrDefault();

                                var part = new EmployeeWorkdayPart(vtItem.TargetWorkzone)
                                {
                                    IsAdditionalWork = true,
                                    IsPublicHoliday = vtItem.IsPublicHoliday,
                                    Day = vtItem.Day,
                                    HasVt = true,
                                    Hint = $" VT {string.Join(", ", vtItem.VtZones)} [E]",
                                    WorkHoursAddtional = restVtHours,
                                    StartDateTime = last.EndDateTime
                                };
                                part.WorkStart = part.StartDateTime.TimeOfDay;

                                double workBreakOffset = 0;

                                if (restVtHours > 6 && part.WorkBreak <= 0)
                                {
                                    part.WorkBreak = .5;
                                    workBreakOffset = .5;
                                }

                                part.EndDateTime = last.EndDateTime.Add(TimeSpan.FromHours(restVtHours + workBreakOffset));
                                part.WorkEnd = part.EndDateTime.TimeOfDay;

                                vtItem.TargetWorkzone.Workdays.Add(part);
                                workDayPartList.Add(part);
                            }
                        }

                        // Skips the untimed fallback below, which only runs when no anchor could
                        // be found.
                        continue;
                    }

                    // Fallback when there is neither a timed part nor a resolvable zone time:
                    // parts carry hours and possibly a break, but no start or end.
                    foreach (var vtItem in groupList)
                    {
                        var part = new EmployeeWorkdayPart(vtItem.TargetWorkzone)
                        {
                            IsAdditionalWork = true,
                            IsPublicHoliday = vtItem.IsPublicHoliday,
                            Day = vtItem.Day,
                            HasVt = true,
                            Hint = $" VT {string.Join(", ", vtItem.VtZones)} [X]",
                            WorkHoursAddtional = vtItem.VtHours,
                        };

                        if (vtItem.VtHours > 6 && part.WorkBreak <= 0)
                        {
                            part.WorkBreak = .5;
                        }

                        vtItem.TargetWorkzone.Workdays.Add(part);

                        workDayPartList.Add(part);
                    }
                }
            }
        }

        /// <summary>
        /// Makes one zone entry per zone schedule of the month schedules for the chosen month and
        /// year; month schedules whose object or company is not loaded, and zone schedules whose
        /// work zone is not loaded, are skipped without notice.
        /// </summary>
        void CalculateWorkzones(EmployeeCustomsList bill)
        {
            List<EmployeeWorkzone> bws = new List<EmployeeWorkzone>();

            foreach (S_MonthSchedules currentMonthSchedule in SchedulingMonthDataResult.S_MonthSchedules.Where(x => x.Month == Month && x.Year == Year).ToList())
            {
                C_Objects currentObject = DataRepository.C_Objects.ContainsKey(currentMonthSchedule.C_ObjectID) ? DataRepository.C_Objects[currentMonthSchedule.C_ObjectID] : null;

                if (currentObject == null)
                {
                    continue;
                }

                C_Companies currentCompany = DataRepository.C_Companies.ContainsKey(currentObject.C_CompanyID) ? DataRepository.C_Companies[currentObject.C_CompanyID] : null;

                if (currentCompany == null)
                {
                    continue;
                }

                foreach (var zoneSchedule in SchedulingMonthDataResult.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == currentMonthSchedule.S_MonthScheduleID).ToList())
                {
                    C_WorkZones wz = DataRepository.C_WorkZones.ContainsKey(zoneSchedule.C_WorkZoneID) ? DataRepository.C_WorkZones[zoneSchedule.C_WorkZoneID] : null;

                    if (wz == null)
                    {
                        continue;
                    }

                    // The work zone number becomes Workzone, and the zone schedule ID links the
                    // entry back to its schedules in CalculateWorkDays.
                    EmployeeWorkzone ew = new EmployeeWorkzone(bill) { CostUnit = currentObject.CostUnit, C_ObjectID = currentObject.C_ObjectID, ObjectName = currentObject.Name, Object = currentObject, Company = currentCompany, Workzone = wz.Number, ZoneScheuduleID = zoneSchedule.S_ZoneScheduleID };

                    bws.Add(ew);
                }
            }

            bill.EmployeeWorkzones = bws;
        }

        /// <summary>
        /// Header for the employee: name as "Last, First", a missing employee number as 0, the
        /// month as its name in the current culture, and one Day per calendar date.
        /// </summary>
        EmployeeCustomsList CreateBill()
        {
            EmployeeCustomsList cl = new EmployeeCustomsList(this);

            cl.EmployeeID = Employee.E_EmployeeID;
            cl.EmployeeName = Employee.LastName + ", " + Employee.FirstName;
            cl.EmployeeSsn = Employee.SocialSecurityNumber;
            cl.EmployeeNumber = Employee.EmployeeNumber ?? 0;
            cl.Year = Year.ToString();
            cl.Month = new DateTime(Year, Month, 1).ToString("MMMM");

            cl.Days = GenerateDays(Month, Year);

            return cl;
        }

        /// <summary>
        /// Steps from the first of the month until the month changes, e.g. February 2024 gives 29
        /// entries; a zero month or year returns an empty dictionary.
        /// </summary>
        Dictionary<DateTime, Day> GenerateDays(short month, short year)
        {
            Dictionary<DateTime, Day> dt = new Dictionary<DateTime, Day>();

            if (month != 0 && year != 0)
            {
                for (DateTime d = new DateTime(year, month, 1); d.Month == month; d = d.AddDays(1))
                {
                    dt[d] = new Day() { Date = d };
                }
            }

            return dt;
        }

        /// <summary>
        /// Reads the weekday shift times of the zone whose number equals vtSource within the given
        /// month schedule; results that are found are cached by source, month schedule and weekday.
        /// </summary>
        private VtInfo ResolveVtBeginEndTime(string vtSource, int monthScheduleID, DayOfWeek dayDayOfWeek)
        {
            try
            {
                string cacheKey = $"{vtSource};{monthScheduleID};{dayDayOfWeek}";

                // A hit returns a new object with only the four time fields, so the caller's
                // writes to StartDateTime, VtSource and VtItem do not reach the cached entry.
                if (_vtTimeCache.ContainsKey(cacheKey))
                {
                    VtInfo cached = _vtTimeCache[cacheKey];

                    return new VtInfo
                    {
                        WorkStart = cached.WorkStart,
                        WorkEnd = cached.WorkEnd,
                        WorkBreak = cached.WorkBreak,
                        WorkBreakNight = cached.WorkBreakNight
                    };
                }

                using (SqlConnection conn = new SqlConnection(ConfigService.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText =
    @"SELECT TOP 1 ws.WorkStart,
		ws.WorkEnd,
        ws.WorkBreak,
        ws.WorkBreakNight
FROM S_MonthSchedules ms
INNER JOIN S_ZoneSchedules zs ON ms.S_MonthScheduleID = zs.S_MonthScheduleID
INNER JOIN C_WorkZones wz ON wz.C_WorkZoneID = zs.C_WorkZoneID
		AND wz.Number = @vtSource
INNER JOIN S_WeekDaySchedules ws ON ws.S_ZoneScheduleID = zs.S_ZoneScheduleID
		AND ws.DayOfWeek = @dayOfWeek
WHERE ms.S_MonthScheduleID = @monthScheduleID";

                        cmd.Parameters.AddWithValue("@vtSource", vtSource);
                        // The weekday is sent as its enum number, Sunday 0 to Saturday 6, matching
                        // how DayOfWeek is read from the weekday schedules in CalculateWorkDays.
                        cmd.Parameters.AddWithValue("@dayOfWeek", (short)dayDayOfWeek);
                        cmd.Parameters.AddWithValue("@monthScheduleID", monthScheduleID);

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Only a row with both start and end gives a result, and missing
                            // breaks become 0; when no row is found nothing is cached, so the next
                            // call queries again.
                            if (reader.Read() && !reader.IsDBNull(0) && !reader.IsDBNull(1))
                            {
                                var info = new VtInfo
                                {
                                    WorkStart = reader.GetTimeSpan(0),
                                    WorkEnd = reader.GetTimeSpan(1),
                                    WorkBreak = reader.IsDBNull(2) ? 0 : reader.GetDouble(2),
                                    WorkBreakNight = reader.IsDBNull(3) ? 0 : reader.GetDouble(3)
                                };

                                _vtTimeCache[cacheKey] = info;

                                return _vtTimeCache[cacheKey];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception during the lookup also ends here, so the caller treats a failed query
            // like a zone without times.
            return null;
        }
    }
}
