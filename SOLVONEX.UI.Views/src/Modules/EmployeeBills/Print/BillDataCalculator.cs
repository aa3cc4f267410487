/*
 * Builds an EmployeeBill for one employee and one month from scheduling data and repository
 * lookups. Calculate stores its arguments in the public properties, which the private steps then
 * read as shared state. The steps run in a fixed order: CreateBill fills the month's days,
 * CalculateWorkzones lists the zone schedules, and CalculateWorkDays fills each zone's workdays.
 * CalculateWorkDaySummaries then merges the zones per date, CalculateTotals sums those summaries,
 * and CalculateCraftTypeSummary adds up addition hours by craft type. Public holidays are checked
 * against neighbouring workdays, found in the current month or rebuilt from the previous or next
 * month's schedules by FindDayBefore and FindDayAfter.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print
{
    /// <summary>
    /// Holds no state of its own between calls: every value the private steps read comes from the
    /// properties that Calculate overwrites, so they always describe the latest call.
    /// </summary>
    public class BillDataCalculator
    {
        /// <summary>
        /// Source of every lookup table used here: objects, companies, work zones, craft types,
        /// week cycles and deviation types, each indexed by ID.
        /// </summary>
        public IDataRepository DataRepository { get; set; }
        public E_Employees Employee { get; set; }
        public short Month { get; set; }

        /// <summary>
        /// Scheduling rows for the month and its neighbours; FindDayBefore and FindDayAfter search
        /// its month schedules by BeginTime to reach the adjacent months.
        /// </summary>
        public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }

        public short Year { get; set; }

        /// <summary>
        /// Each step reads what the steps before it wrote into the bill, so reordering them leaves
        /// later steps reading empty collections.
        /// </summary>
        public EmployeeBill Calculate(E_Employees employee, short month, short year, ISchedulingMonthDataResult schedulingMonthDataResult, IDataRepository dataRepository)
        {
            Employee = employee;
            Month = month;
            Year = year;
            SchedulingMonthDataResult = schedulingMonthDataResult;
            DataRepository = dataRepository;

            // The bill must exist with its Days filled before any Calculate step runs, since every
            // step iterates bill.Days or data derived from it.
            var bill = CreateBill();

            // Must come first: CalculateWorkDays iterates bill.EmployeeWorkzones, which only this
            // step assigns.
            CalculateWorkzones(bill);
            CalculateWorkDays(bill);
            CalculateWorkDaySummaries(bill);
            CalculateTotals(bill);
            CalculateCraftTypeSummary(bill);

            return bill;
        }

        /// <summary>
        /// Sums the HoursTotal of every addition detail per craft type short name, e.g. 2.5 and 3
        /// hours of the same type on two days give 5.5 under that name.
        /// </summary>
        private void CalculateCraftTypeSummary(EmployeeBill bill)
        {
            var result = new Dictionary<string, decimal>();

            // Keyed by craft type ID so addition details can be mapped to their printable short
            // name; details whose ID is missing here are dropped from the sums.
            var typeIDShortNames = DataRepository.S_CraftTypes.Values.ToDictionary(x => x.S_CraftTypeID, x => x.ShortName);

            foreach (var employeeWorkzone in bill.EmployeeWorkzones)
            {
                foreach (var day in employeeWorkzone.Workdays.Values)
                {
                    // For jumper zones, only days with the "P" deviation, or days that are neither
                    // deviations nor public holidays, count; a public holiday without any
                    // deviation is skipped because its Deviation is not "P".
                    if (employeeWorkzone.IsJumper)
                    {
                        if (day.Deviation != "P" && (day.IsDeviation || day.DayType == SharedLibrary.Helper.DayType.PublicHoliday))
                        {
                            continue;
                        }
                    }

                    foreach (var daySchedule in day.EmployeeWorkdayAdditionDetails)
                    {
                        // Two craft type IDs that share a short name add into the same entry.
                        if (typeIDShortNames.ContainsKey(daySchedule.CraftTypeID))
                        {
                            var typeShortName = typeIDShortNames[daySchedule.CraftTypeID];

                            if (!result.ContainsKey(typeShortName))
                            {
                                result[typeShortName] = 0;
                            }

                            // The cast to decimal keeps the printed sums free of binary
                            // floating-point rounding once many values are added.
                            result[typeShortName] += (decimal)daySchedule.HoursTotal;
                        }
                    }
                }
            }

            bill.CraftTypeSums = result;
        }

        /// <summary>
        /// Null values in a summary are left out rather than counted as zero; summaries with no
        /// matching values give totals of 0.
        /// </summary>
        private void CalculateTotals(EmployeeBill bill)
        {
            bill.TotalHoursPlanned = bill.DaySummaries.Values.Where(x => x.HoursPlanned.HasValue).Sum(x => x.HoursPlanned.Value);
            bill.TotalHoursReal = bill.DaySummaries.Values.Where(x => x.HoursReal.HasValue).Sum(x => x.HoursReal.Value);
            bill.TotalHoursDeviation = bill.DaySummaries.Values.Where(x => x.HoursDeviation.HasValue).Sum(x => x.HoursDeviation.Value);
            bill.TotalLeaveTaken = bill.DaySummaries.Values.Where(x => x.LeaveTaken.HasValue).Sum(x => x.LeaveTaken.Value);
        }

        /// <summary>
        /// A workday without a deviation counts as productive; otherwise the deviation type's wage
        /// type decides, and a deviation type without one is also treated as productive.
        /// </summary>
        private WageType GetWageType(EmployeeWorkday daySchedule)
        {
            if (daySchedule.TY_S_HoursRealDeviationID == null)
            {
                return WageType.Productive;
            }

            // The indexer expects the ID to exist in TY_S_HoursRealDeviations; a nullable cast
            // lets ?? fall back when the deviation has no wage type.
            return (WageType?)DataRepository.TY_S_HoursRealDeviations[daySchedule.TY_S_HoursRealDeviationID.Value].TY_S_WageTypeID ?? WageType.Productive;
        }

        /// <summary>
        /// Decides whether a neighbouring workday cancels the holiday wage: the holiday itself must
        /// carry no deviation, and the neighbour must be a planned workday with no additional hours
        /// and a deviation. Only then does the deviation type's
        /// DoNotGrantPublicHolidayIfBeforeOrAfter flag give the answer; every other case returns
        /// false.
        /// </summary>
        private bool DenyHolidayWage(bool publicHolidayHasDeviation, EmployeeWorkday dayBeforeOrAfter)
        {
            // A neighbour with any additional hours counts as worked, so its deviation never
            // denies the holiday wage.
            if (!publicHolidayHasDeviation && dayBeforeOrAfter != null && dayBeforeOrAfter.WorkHoursTarget > 0 && dayBeforeOrAfter.WorkHoursAddtional == 0)
            {
                if (dayBeforeOrAfter.TY_S_HoursRealDeviationID.HasValue)
                {
                    return DataRepository.TY_S_HoursRealDeviations[dayBeforeOrAfter.TY_S_HoursRealDeviationID.Value].DoNotGrantPublicHolidayIfBeforeOrAfter;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns HolidayUnproductive with a null ID when the holiday wage stands. Otherwise it
        /// returns the wage type and deviation ID of the first neighbour that denies it. The order
        /// checked is: the previous workday, then, if that day is itself a public holiday, the
        /// workday before it, then the next workday, then, if that is a public holiday, the workday
        /// after it.
        /// </summary>
        private Tuple<WageType, short?> CheckIfPublicHolidayWageIsGranted(C_Companies cCompany, C_Objects cObject, C_WorkZones cWorkZone, EmployeeWorkday day, List<EmployeeWorkday> dayRows)
        {
            WageType result = WageType.HolidayUnproductive;
            short? hoursRealDeviationSchedulingID = null;

            // The object's federal state overrides the company's; the same rule picks the state in
            // CalculateWorkDays, so holiday checks agree.
            var federalStateID = cObject.TY_COM_FederalStateID ?? cCompany.TY_COM_FederalStateID;
            var objectID = cObject.C_ObjectID;

            DateTime? dayOfPublicHoliday = null;
            var relatedDay = day.Day.Date;

            // May come from dayRows or be rebuilt from the previous month's schedule; null when no
            // earlier planned workday is found.
            var dayBeforeRelatedDay = FindDayBefore(cObject, cWorkZone, relatedDay, dayRows);

            if (DenyHolidayWage(day.IsDeviation, dayBeforeRelatedDay))
            {
                dayOfPublicHoliday = dayBeforeRelatedDay.Day.Date;
                result = GetWageType(dayBeforeRelatedDay);
                hoursRealDeviationSchedulingID = dayBeforeRelatedDay.TY_S_HoursRealDeviationID;
            }

            // dayOfPublicHoliday only records that a denying neighbour was found, so each later
            // check runs only while it is still null.
            if (dayOfPublicHoliday == null)
            {
                // Prüfen, ob Vortag auf Feiertag fällt
                SharedLibrary.Helper.HolidayInformation holidayInformation;

                if (dayBeforeRelatedDay != null && SharedLibrary.Helper.HolidayCalculator.GetDayType(dayBeforeRelatedDay.Day.Date, DataRepository, federalStateID, objectID, out holidayInformation, false) == SharedLibrary.Helper.DayType.PublicHoliday)
                {
                    var dayBeforeDayBeforeRelatedDay = FindDayBefore(cObject, cWorkZone, dayBeforeRelatedDay.Day.Date, dayRows);

                    if (DenyHolidayWage(day.IsDeviation, dayBeforeDayBeforeRelatedDay))
                    {
                        dayOfPublicHoliday = dayBeforeDayBeforeRelatedDay.Day.Date;
                        result = GetWageType(dayBeforeDayBeforeRelatedDay);
                        hoursRealDeviationSchedulingID = dayBeforeDayBeforeRelatedDay.TY_S_HoursRealDeviationID;
                    }
                }

                // Looking forward happens only after both backward checks found nothing, so a
                // denial before the holiday takes precedence over one after it.
                if (dayOfPublicHoliday == null)
                {
                    var dayAfterRelatedDay = FindDayAfter(cObject, cWorkZone, relatedDay, dayRows);

                    if (DenyHolidayWage(day.IsDeviation, dayAfterRelatedDay))
                    {
                        var holidayWageTypeID = dayAfterRelatedDay.TY_S_HoursRealDeviationID;

                        if (holidayWageTypeID != null)
                        {
                            dayOfPublicHoliday = dayAfterRelatedDay.Day.Date;
                            result = (WageType?)DataRepository.TY_S_HoursRealDeviations[dayAfterRelatedDay.TY_S_HoursRealDeviationID.Value].TY_S_WageTypeID ?? WageType.Productive;
                            hoursRealDeviationSchedulingID = dayAfterRelatedDay.TY_S_HoursRealDeviationID;
                        }
                    }

                    // Prüfen, ob Nachtag auf Feiertag fällt
                    if (dayOfPublicHoliday == null && dayAfterRelatedDay != null && SharedLibrary.Helper.HolidayCalculator.GetDayType(dayAfterRelatedDay.Day.Date, DataRepository, federalStateID, objectID, out holidayInformation, false) == SharedLibrary.Helper.DayType.PublicHoliday)
                    {
                        // Reached only when the next workday did not deny the wage but is itself a
                        // public holiday; the search then moves one workday further, as the
                        // backward branch does.
                        var dayAfterDayAfterRelatedDay = FindDayAfter(cObject, cWorkZone, dayAfterRelatedDay.Day.Date, dayRows);

                        if (DenyHolidayWage(day.IsDeviation, dayAfterDayAfterRelatedDay))
                        {
                            result = GetWageType(dayAfterDayAfterRelatedDay);
                            hoursRealDeviationSchedulingID = dayAfterDayAfterRelatedDay.TY_S_HoursRealDeviationID;
                        }
                    }
                }
            }

            // Item2 carries the deviation ID whose short name CalculateWorkDays prints on the
            // holiday.
            return Tuple.Create(result, hoursRealDeviationSchedulingID);
        }

        /// <summary>
        /// Returns the nearest earlier workday with target hours. It first searches dayRows when
        /// relatedDay is after the first of the billed month. Otherwise, or when nothing is found
        /// there, it rebuilds the day from the previous month's weekday schedule for the same
        /// object, work zone and employee. It returns null when no such schedule or day exists.
        /// </summary>
        private EmployeeWorkday FindDayBefore(C_Objects cObject, C_WorkZones cWorkZone, DateTime relatedDay, List<EmployeeWorkday> dayRows)
        {
            var result = SchedulingMonthDataResult;
            var objectID = cObject.C_ObjectID;
            var workZoneID = cWorkZone.C_WorkZoneID;
            var employeeID = Employee.E_EmployeeID;
            var currentMonth = new DateTime(Year, Month, 1);
            EmployeeWorkday returnValue = null;

            // dayRows holds only the days CalculateWorkDays stored for the zone, sorted newest
            // first here so FirstOrDefault yields the closest earlier day with WorkHoursTarget
            // above zero.
            var candiateInCurrentMonth = relatedDay > currentMonth ? dayRows.Where(x => x.Day.Date < relatedDay).OrderByDescending(x => x.Day.Date).FirstOrDefault(x => x.WorkHoursTarget > 0) : null;

            if (candiateInCurrentMonth != null)
            {
                returnValue = candiateInCurrentMonth;
            }
            else
            {
                // The previous month's schedule is found by its BeginTime, which must equal the
                // first day of that month exactly.
                var previousMonth = currentMonth.AddMonths(-1);
                // If relatedDay lies in the billed month the walk starts at the previous month's
                // last day; if it already lies in the previous month (the second hop from a
                // holiday), it starts the day before relatedDay.
                var previousMonthLastDay = relatedDay.Month != previousMonth.Month ? currentMonth.AddDays(-1) : relatedDay.AddDays(-1);
                // Only the first matching month schedule, zone schedule and, later, day schedule
                // are used.
                var prevMonthSchedule = result.S_MonthSchedules.FirstOrDefault(x => x.C_ObjectID == objectID && x.BeginTime == previousMonth);

                if (prevMonthSchedule != null)
                {
                    // The zone schedule must belong to the same work zone and this employee, so
                    // another employee's plan never supplies the neighbouring day.
                    var prevMonthZoneSchedule = result.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == workZoneID && x.S_MonthScheduleID == prevMonthSchedule.S_MonthScheduleID && x.E_EmployeeID == employeeID);

                    if (prevMonthZoneSchedule != null)
                    {
                        // ToDictionary throws if two weekday rows of the zone schedule share a
                        // DayOfWeek.
                        var dayofWeekSchedules = result.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID).ToDictionary(x => (DayOfWeek)x.DayOfWeek);
                        var prevMonthDays = new List<DateTime>();

                        for (var date = previousMonth; date < currentMonth; date = date.AddDays(1))
                        {
                            prevMonthDays.Add(date);
                        }

                        var selectedEvenOdd = prevMonthZoneSchedule.IsCycleEven;
                        var selectedWeekCycle = prevMonthZoneSchedule.TY_S_WeekCycleID;
                        var limitationDate = prevMonthZoneSchedule.LimitationDate;
                        var dischargeDate = prevMonthZoneSchedule.DischargeDate;

                        var evenOddWeekNumberForTime = 0;

                        // For a once-a-month cycle, the valid week is the ISO week of the first
                        // Monday in that month whose week-number parity matches IsCycleEven. For
                        // example, if the first Monday falls in week 9 and the next in week 10, an
                        // even cycle selects week 10.
                        if (selectedEvenOdd.HasValue && selectedWeekCycle.HasValue && selectedWeekCycle.Value == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth)
                        {
                            evenOddWeekNumberForTime = prevMonthDays.First(x => x.DayOfWeek == DayOfWeek.Monday && x.CalendarWeekISO() % 2 == 0 == selectedEvenOdd.Value).CalendarWeekISO();
                        }

                        // Walks backwards day by day while the date is after the first of the
                        // previous month, stopping at the first day that passes every filter.
                        for (var workDay = previousMonthLastDay; workDay > previousMonth; workDay = workDay.AddDays(-1))
                        {
                            var weekDayOfDate = workDay.DayOfWeek;
                            var weekNumberOfDate = workDay.CalendarWeekISO();
                            var isEvenWeek = weekNumberOfDate % 2 == 0;

                            if (dayofWeekSchedules.ContainsKey(weekDayOfDate))
                            {
                                var x = dayofWeekSchedules[weekDayOfDate];

                                if (x.HoursTotal.HasValue && x.HoursTotal.Value > 0)
                                {
                                    // Days after the zone schedule's limitation or discharge date
                                    // are passed over, and the walk continues further back.
                                    if (limitationDate != null && workDay > limitationDate.Value.Date)
                                    {
                                        continue;
                                    }

                                    if (dischargeDate != null && workDay > dischargeDate.Value.Date)
                                    {
                                        continue;
                                    }

                                    // With a two-week cycle a day is skipped when its ISO week
                                    // parity differs from IsCycleEven, e.g. week 14 with an odd
                                    // cycle; with once-a-month only the chosen week counts.
                                    if (selectedWeekCycle.HasValue && selectedEvenOdd.HasValue)
                                    {
                                        var cancelThisDay = false;

                                        switch ((SharedLibrary.GlobalEnums.WeekCycles)selectedWeekCycle.Value)
                                        {
                                            case SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                                cancelThisDay = isEvenWeek != selectedEvenOdd.Value;
                                                break;

                                            case SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                                cancelThisDay = weekNumberOfDate != evenOddWeekNumberForTime;
                                                break;
                                        }

                                        if (cancelThisDay)
                                        {
                                            continue;
                                        }
                                    }

                                    // A stored day schedule supplies the real deviation and
                                    // additional hours; without one, the weekday template's
                                    // HoursTotal becomes the target.
                                    var day = result.S_DaySchedules.FirstOrDefault(x => x.Date == workDay && x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID);

                                    if (day == null)
                                    {
                                        day = new S_DaySchedules() { Date = workDay, HoursTarget = x.HoursTotal };
                                    }

                                    // The result mirrors what CalculateWorkDays builds, filling
                                    // only the fields DenyHolidayWage and GetWageType read:
                                    // target, additional hours and deviation.
                                    returnValue = new EmployeeWorkday(new Day(day.Date))
                                    {
                                        WorkHoursTarget = day.HoursTarget.GetValueOrDefault(),
                                        WorkHoursPlanned = day.HoursTarget.GetValueOrDefault(),
                                        WorkHoursAddtional = day.SubstituteAddition.GetValueOrDefault(),
                                        TY_S_HoursRealDeviationID = day.TY_S_HoursRealDeviationID,
                                        Deviation = day.TY_S_HoursRealDeviationID == null ? null : DataRepository.TY_S_HoursRealDeviations[day.TY_S_HoursRealDeviationID.Value].ShortName,
                                        IsDeviation = day.TY_S_HoursRealDeviationID != null
                                    };

                                    // The first qualifying day is the nearest one, so the search
                                    // ends here.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Mirror of FindDayBefore looking forward: it searches dayRows only when relatedDay is in
        /// the billed month, otherwise rebuilding the next planned workday from the next month's
        /// schedule for the same object, work zone and employee, or returning null.
        /// </summary>
        private EmployeeWorkday FindDayAfter(C_Objects cObject, C_WorkZones cWorkZone, DateTime relatedDay, List<EmployeeWorkday> dayRows)
        {
            var result = SchedulingMonthDataResult;
            var objectID = cObject.C_ObjectID;
            var workZoneID = cWorkZone.C_WorkZoneID;
            var employeeID = Employee.E_EmployeeID;
            var currentMonth = new DateTime(Year, Month, 1);
            EmployeeWorkday returnValue = null;

            // Sorted oldest first so FirstOrDefault yields the closest later day with
            // WorkHoursTarget above zero.
            var candiateInCurrentMonth = currentMonth.Month == relatedDay.Month ? dayRows.Where(x => x.Day.Date > relatedDay).OrderBy(x => x.Day.Date).FirstOrDefault(x => x.WorkHoursTarget > 0) : null;

            if (candiateInCurrentMonth != null)
            {
                returnValue = candiateInCurrentMonth;
            }
            else
            {
                var nextMonth = currentMonth.AddMonths(1);
                var nextToNextMonth = nextMonth.AddMonths(1);
                // From a day in the billed month the walk starts on the first of the next month;
                // from a day already in the next month (the second hop) it starts the following
                // day.
                var nextMonthFirstDay = relatedDay.Month != nextMonth.Month ? nextMonth : relatedDay.AddDays(1);

                // Matched by BeginTime equal to the first of the next month, as with the previous
                // month.
                var nextMonthSchedule = result.S_MonthSchedules.FirstOrDefault(x => x.C_ObjectID == objectID && x.BeginTime == nextMonth);

                if (nextMonthSchedule != null)
                {
                    var nextMonthZoneSchedule = result.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == workZoneID && x.S_MonthScheduleID == nextMonthSchedule.S_MonthScheduleID && x.E_EmployeeID == employeeID);

                    if (nextMonthZoneSchedule != null)
                    {
                        var dayofWeekSchedules = result.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID).ToDictionary(x => (DayOfWeek)x.DayOfWeek);
                        var nextMonthDays = new List<DateTime>();

                        for (var date = nextMonth; date < nextToNextMonth; date = date.AddDays(1))
                        {
                            nextMonthDays.Add(date);
                        }

                        var selectedEvenOdd = nextMonthZoneSchedule.IsCycleEven;
                        var selectedWeekCycle = nextMonthZoneSchedule.TY_S_WeekCycleID;
                        var limitationDate = nextMonthZoneSchedule.LimitationDate;
                        var dischargeDate = nextMonthZoneSchedule.DischargeDate;

                        var evenOddWeekNumberForTime = 0;

                        if (selectedEvenOdd.HasValue && selectedWeekCycle.HasValue && selectedWeekCycle.Value == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth)
                        {
                            evenOddWeekNumberForTime = nextMonthDays.First(x => x.DayOfWeek == DayOfWeek.Monday && x.CalendarWeekISO() % 2 == 0 == selectedEvenOdd.Value).CalendarWeekISO();
                        }

                        // Walks forward to the end of the next month; no schedule further ahead is
                        // consulted.
                        for (var workDay = nextMonthFirstDay; workDay < nextToNextMonth; workDay = workDay.AddDays(1))
                        {
                            var weekDayOfDate = workDay.DayOfWeek;
                            var weekNumberOfDate = workDay.CalendarWeekISO();
                            var isEvenWeek = weekNumberOfDate % 2 == 0;

                            if (dayofWeekSchedules.ContainsKey(weekDayOfDate))
                            {
                                var x = dayofWeekSchedules[weekDayOfDate];

                                if (x.HoursTotal.HasValue && x.HoursTotal.Value > 0)
                                {
                                    if (limitationDate != null && workDay > limitationDate.Value.Date)
                                    {
                                        continue;
                                    }
                                    if (dischargeDate != null && workDay > dischargeDate.Value.Date)
                                    {
                                        continue;
                                    }

                                    if (selectedWeekCycle.HasValue && selectedEvenOdd.HasValue)
                                    {
                                        var cancelThisDay = false;

                                        switch ((SharedLibrary.GlobalEnums.WeekCycles)selectedWeekCycle.Value)
                                        {
                                            case SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                                cancelThisDay = isEvenWeek != selectedEvenOdd.Value;
                                                break;

                                            case SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                                cancelThisDay = weekNumberOfDate != evenOddWeekNumberForTime;
                                                break;
                                        }

                                        if (cancelThisDay)
                                        {
                                            continue;
                                        }
                                    }

                                    // As in FindDayBefore, a missing day schedule falls back to
                                    // the weekday template's hours.
                                    var day = result.S_DaySchedules.FirstOrDefault(x => x.Date == workDay && x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID);

                                    if (day == null)
                                    {
                                        day = new S_DaySchedules() { Date = workDay, HoursTarget = x.HoursTotal };
                                    }

                                    returnValue = new EmployeeWorkday(new Day(day.Date))
                                    {
                                        WorkHoursTarget = day.HoursTarget.GetValueOrDefault(),
                                        WorkHoursPlanned = day.HoursTarget.GetValueOrDefault(),
                                        WorkHoursAddtional = day.SubstituteAddition.GetValueOrDefault(),
                                        TY_S_HoursRealDeviationID = day.TY_S_HoursRealDeviationID,
                                        Deviation = day.TY_S_HoursRealDeviationID == null ? null : DataRepository.TY_S_HoursRealDeviations[day.TY_S_HoursRealDeviationID.Value].ShortName,
                                        IsDeviation = day.TY_S_HoursRealDeviationID != null
                                    };

                                    // The first qualifying day is the nearest later one.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// For each zone, turns the weekday template and day schedules into one EmployeeWorkday per
        /// date. The week cycle, limitation and discharge dates, deviations and additional hours
        /// are applied in turn. Public holidays are adjusted afterwards and ZoneSum is set from the
        /// stored days.
        /// </summary>
        private void CalculateWorkDays(EmployeeBill bill)
        {
            foreach (var employeeWorkzone in bill.EmployeeWorkzones)
            {
                // Single throws unless exactly one zone schedule carries the zone's
                // ZoneScheuduleID.
                var zoneSchedule = SchedulingMonthDataResult.S_ZoneSchedules.Single(x => x.S_ZoneScheduleID == employeeWorkzone.ZoneScheuduleID);
                var workzone = DataRepository.C_WorkZones[zoneSchedule.C_WorkZoneID];
                var cObject = DataRepository.C_Objects[workzone.C_ObjectID];
                var cCompany = DataRepository.C_Companies[cObject.C_CompanyID];
                var currentFederalStateID = cObject.TY_COM_FederalStateID ?? cCompany.TY_COM_FederalStateID;

                // Every date of the month gets a row, with its day type resolved for the zone's
                // object and federal state.
                var dayRows = bill.Days.Values.OrderBy(x => x.Date).Select(x => new EmployeeWorkday(x)
                {
                    DayType = SharedLibrary.Helper.HolidayCalculator.GetDayType(x.Date, DataRepository, currentFederalStateID, workzone.C_ObjectID, out SharedLibrary.Helper.HolidayInformation _, true)
                }).ToList();

                var weekSchedules = SchedulingMonthDataResult.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID).ToList();
                var daySchedules = SchedulingMonthDataResult.S_DaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID).ToList();
                // Only weekdays with HoursTotal above zero are kept, so the lookup below both
                // finds the template and implies there is work on that weekday.
                var dayofWeekSchedules = weekSchedules.Where(x => x.HoursTotal > 0).ToDictionary(x => (DayOfWeek)x.DayOfWeek);

                // The week cycle row is looked up by ID; a null ID disables cycle filtering for
                // the whole zone.
                var selectedWeekCycle = zoneSchedule.TY_S_WeekCycleID == null ? null : DataRepository.TY_S_WeekCycles[zoneSchedule.TY_S_WeekCycleID.Value];
                var evenOddWeekNumberForTime = 0;

                // Same week choice as in FindDayBefore, taken from the first matching Monday of
                // the billed month; First throws if the month has no Monday of the wanted parity.
                if (zoneSchedule.IsCycleEven.HasValue && selectedWeekCycle != null && selectedWeekCycle.TY_S_WeekCycleID == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth)
                {
                    evenOddWeekNumberForTime = bill.Days.Values.OrderBy(x => x.Date).First(x => x.Date.DayOfWeek == DayOfWeek.Monday && x.Date.IsCalendarWeekEven() == zoneSchedule.IsCycleEven.Value).Date.CalendarWeekISO();
                }

                // Days skipped by a continue below are never stored in Workdays, so later steps
                // and FindDayBefore and FindDayAfter do not see them.
                foreach (var dayRow in dayRows)
                {
                    // Looked up before the date filters so that a stored day schedule can add
                    // extra hours even on days without a weekday template.
                    var day = daySchedules.FirstOrDefault(x => x.Date == dayRow.Day.Date);
                    
                    // Dates after the limitation or discharge date get no row at all, not even an
                    // empty one.
                    if (zoneSchedule.LimitationDate != null && dayRow.Day.Date > zoneSchedule.LimitationDate.Value.Date)
                    {
                        continue;
                    }

                    if (zoneSchedule.DischargeDate != null && dayRow.Day.Date > zoneSchedule.DischargeDate.Value.Date)
                    {
                        continue;
                    }

                    var cancelThisDay = false;

                    // A cancelled day gets no regular shift, yet it can still receive additional
                    // work from its day schedule.
                    if (selectedWeekCycle != null && zoneSchedule.IsCycleEven != null) switch ((SharedLibrary.GlobalEnums.WeekCycles)selectedWeekCycle.TY_S_WeekCycleID)
                    {
                        case SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                            cancelThisDay = dayRow.Day.Date.IsCalendarWeekEven() != zoneSchedule.IsCycleEven.Value;
                            break;

                        case SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                            cancelThisDay = dayRow.Day.Date.CalendarWeekISO() != evenOddWeekNumberForTime;
                            break;
                    }

                    // A regular day takes its target and planned hours, times and break from the
                    // weekday template, and the display shows the hours with two decimals, e.g.
                    // 7.5 becomes "7.50".
                    if (dayofWeekSchedules.ContainsKey(dayRow.Day.Date.DayOfWeek) && !cancelThisDay)
                    {
                        var x = dayofWeekSchedules[dayRow.Day.Date.DayOfWeek];

                        dayRow.WorkHoursTarget = x.HoursTotal.Value;
                        dayRow.WorkHoursPlanned = x.HoursTotal.Value;
                        dayRow.IsRegularWork = true;
                        dayRow.WorkDisplay = $"{dayRow.WorkHoursPlanned:F2}";
                        dayRow.WorkStart = x.WorkStart == null ? (DateTime?)null : dayRow.Day.Date.Add(x.WorkStart.Value);
                        dayRow.WorkEnd = x.WorkEnd == null ? (DateTime?)null : dayRow.Day.Date.Add(x.WorkEnd.Value);

                        // A shift ending before it starts runs overnight, so 22:00 to 06:00 moves
                        // the end to 06:00 on the next day.
                        if (dayRow.WorkStart != null && dayRow.WorkEnd != null && dayRow.WorkEnd < dayRow.WorkStart)
                        {
                            dayRow.WorkEnd = dayRow.WorkEnd + TimeSpan.FromDays(1);
                        }

                        // Day and night breaks are added into one figure.
                        dayRow.WorkBreak = x.WorkBreak.GetValueOrDefault() + x.WorkBreakNight.GetValueOrDefault();
                    }

                    if (day != null)
                    {
                        // Any non-zero SubstituteAddition counts as additional work, including a
                        // negative value.
                        var isAdditionalWork = (day.SubstituteAddition ?? 0) != 0;

                        if (isAdditionalWork)
                        {
                            dayRow.IsAdditionalWork = true;
                            dayRow.WorkHoursAddtional = day.SubstituteAddition.Value;
                        }

                        // A day schedule with neither regular nor additional work is dropped here,
                        // while a date with no day schedule is still stored with zero hours.
                        if (!dayRow.IsRegularWork && !dayRow.IsAdditionalWork)
                        {
                            continue;
                        }

                        // Only addition details with positive hours and a craft type are kept, in
                        // order of start time; these feed the day summaries and the craft type
                        // sums.
                        var scheduleAdditionDays = SchedulingMonthDataResult.S_DayAdditionDetails.Where(x => x.S_DayScheduleID == day.S_DayScheduleID && x.HoursTotal > 0 && x.S_CraftTypeID != null).ToList();

                        foreach (var additionDay in scheduleAdditionDays.OrderBy(x => x.BeginTime))
                        {
                            var daily = new EmployeeWorkdayAdditionDetail
                            {
                                HoursTotal = additionDay.HoursTotal.Value,
                                CraftTypeID = additionDay.S_CraftTypeID.Value,
                                WorkStart = additionDay.BeginTime == null ? (DateTime?)null : dayRow.Day.Date.Add(additionDay.BeginTime.Value),
                                WorkEnd = additionDay.EndTime == null ? (DateTime?)null : dayRow.Day.Date.Add(additionDay.EndTime.Value),
                                WorkBreak = additionDay.WorkBreak.GetValueOrDefault() + additionDay.WorkBreakNight.GetValueOrDefault()
                            };

                            // Same overnight rule as the regular shift.
                            if (daily.WorkStart != null && daily.WorkEnd != null && daily.WorkEnd < daily.WorkStart)
                            {
                                daily.WorkEnd = daily.WorkEnd + TimeSpan.FromDays(1);
                            }

                            dayRow.EmployeeWorkdayAdditionDetails.Add(daily);
                        }

                        // A deviation replaces the displayed hours with its short name and marks
                        // the day for the holiday and summary logic.
                        if (day.TY_S_HoursRealDeviationID != null)
                        {
                            var deviation = DataRepository.TY_S_HoursRealDeviations[day.TY_S_HoursRealDeviationID.Value];
                            dayRow.WorkDisplay = deviation.ShortName;
                            dayRow.Deviation = deviation.ShortName;
                            dayRow.TY_S_HoursRealDeviationID = deviation.TY_S_HoursRealDeviationID;
                            dayRow.IsDeviation = true;

                            // A deviation that subtracts from the flat charge removes the planned
                            // hours; otherwise planned hours stay and only the "U" short name
                            // marks the day as leave taken.
                            if (deviation.SubstractFromFlatCharge)
                            {
                                dayRow.WorkHoursPlanned = 0;
                            }
                            else
                            {
                                dayRow.IsLeaveTaken = deviation.ShortName == "U";
                            }

                        }
                        else if (isAdditionalWork)
                        {
                            // Without a deviation the display shows planned plus additional hours,
                            // e.g. 8 and 2 give "10.00".
                            dayRow.WorkDisplay = $"{dayRow.WorkHoursPlanned + dayRow.WorkHoursAddtional:F2}";
                        }

                        // The trailing star marks any day with additional work, whether it shows
                        // hours or a deviation.
                        if (isAdditionalWork)
                        {
                            dayRow.WorkDisplay += "*";
                        }
                    }

                    // Overwrites by date, so each zone keeps at most one row per day.
                    employeeWorkzone.Workdays[dayRow.Day.Date] = dayRow;
                }

                // Runs only after all rows are stored, because the holiday check needs the
                // neighbouring days of the same zone.
                foreach (var s in employeeWorkzone.Workdays.Values)
                {
                    if (s.DayType == SharedLibrary.Helper.DayType.PublicHoliday && s.WorkHoursTarget > 0 && !s.IsDeviation)
                    {
                        // Only planned public holidays without their own deviation are checked;
                        // the zone's stored days act as dayRows for the neighbour search.
                        var result = CheckIfPublicHolidayWageIsGranted(cCompany, cObject, workzone, s, employeeWorkzone.Workdays.Values.ToList());

                        // Any wage type other than HolidayUnproductive means a neighbouring
                        // deviation denied the holiday wage, so the planned hours are removed.
                        if (result.Item1 != WageType.HolidayUnproductive)
                        {
                            s.WorkHoursPlanned = 0;
                            // Shows the neighbouring deviation's short name, or "X" when no
                            // deviation ID came back.
                            s.WorkDisplay = result.Item2 == null ? "X" : DataRepository.TY_S_HoursRealDeviations[result.Item2.Value].ShortName;

                            if (s.WorkHoursAddtional > 0)
                            {
                                s.WorkDisplay += "*";
                            }
                        }
                        else if (s.WorkHoursAddtional > 0)
                        {
                            // Umrechnung der Arbeitszeit, wenn es ein Sonderzuschlag auf den Feiertag gibt und kein Feiertagsentgelt gehört
                            s.WorkHoursPlanned = Math.Max(0, s.WorkHoursPlanned - s.WorkHoursAddtional);
                            // With 8 planned and 3 additional hours, planned becomes 5 and the
                            // display shows "8.00*", so the day's total is unchanged; Math.Max
                            // keeps planned at zero or above when the additions exceed it.
                            s.WorkDisplay = $"{s.WorkHoursPlanned + s.WorkHoursAddtional:F2}*";
                        }
                    }
                }

                // Each stored day adds its planned plus additional hours, so zeroed holidays add
                // only their additions.
                employeeWorkzone.ZoneSum = employeeWorkzone.Workdays.Values.Sum(x => x.WorkHoursPlanned + x.WorkHoursAddtional);
            }
        }

        /// <summary>
        /// Merges all zones' rows for each date into one DaySummary, with the earliest start,
        /// latest end, breaks plus idle gaps between periods, and planned, real, deviation and
        /// leave values. It must run after CalculateWorkDays because it reads the zones' Workdays.
        /// </summary>
        private void CalculateWorkDaySummaries(EmployeeBill bill)
        {
            foreach (var dayMonth in bill.Days.Values.OrderBy(x => x.Date))
            {
                var daySummary = new DaySummary()
                {
                    Day = dayMonth.Date,
                };

                // The query is lazy and is enumerated again for each sum below; it yields only
                // zones that stored a row for this date.
                var dayOfficeShiftTimes = bill.EmployeeWorkzones.Where(x => x.Workdays.ContainsKey(dayMonth.Date)).Select(x => (X: x, Y: x.Workdays[dayMonth.Date]));

                // A set, so identical periods from several zones are counted once in the breaks
                // and gaps.
                var workingTimePeriods = new HashSet<(DateTime From, DateTime To, double Break)>();
                var workedDeviations = new HashSet<string> { "P" };

                foreach (var officeShiftTime in dayOfficeShiftTimes)
                {
                    var zone = officeShiftTime.X;
                    var workDay = officeShiftTime.Y;

                    // isWorkedDay is true for days without a deviation and for the "P" deviation.
                    // Only those days add their regular shift times. Public holidays without a
                    // deviation add none.
                    var isWorkedDay = string.IsNullOrWhiteSpace(workDay.Deviation) || workedDeviations.Contains(workDay.Deviation);
                    var isPublicHoliday = string.IsNullOrWhiteSpace(workDay.Deviation) && officeShiftTime.Y.DayType == SharedLibrary.Helper.DayType.PublicHoliday;

                    // Regular shift times count only on worked days that are not plain public
                    // holidays; addition details are added regardless, except in the jumper case
                    // below.
                    if (workDay.WorkStart != null && workDay.WorkEnd != null && isWorkedDay && !isPublicHoliday)
                    {
                        workingTimePeriods.Add((workDay.WorkStart.Value, workDay.WorkEnd.Value, workDay.WorkBreak));
                    }

                    // A jumper zone without regular shift times on a non-worked day or plain
                    // public holiday contributes no addition periods.
                    if (zone.IsJumper && workDay.WorkStart == null && (!isWorkedDay || isPublicHoliday))
                    {
                        continue;
                    }

                    foreach (var additionWorktimes in workDay.EmployeeWorkdayAdditionDetails)
                    {
                        if (additionWorktimes.WorkStart != null && additionWorktimes.WorkEnd != null)
                        {
                            workingTimePeriods.Add((additionWorktimes.WorkStart.Value, additionWorktimes.WorkEnd.Value, additionWorktimes.WorkBreak));
                        }
                    }
                }

                // With no periods, start, end and break stay unset.
                if (workingTimePeriods.Any())
                {
                    daySummary.WorkStart = workingTimePeriods.Min(x => x.From);
                    daySummary.WorkEnd = workingTimePeriods.Max(x => x.To);
                    daySummary.WorkBreak = workingTimePeriods.Sum(x => x.Break);
                }

                DateTime? latestEnd = null;
                double gaps = 0;

                // Sorts by start and tracks the latest end seen so far. For example, 06:00–10:00
                // and 12:00–16:00 add a 2-hour gap, while overlapping 06:00–12:00 and 10:00–14:00
                // add none.
                foreach (var t in workingTimePeriods.OrderBy(x => x.From))
                {
                    if (latestEnd.HasValue)
                    {
                        var diff = t.From - latestEnd.Value;
                        if (diff.TotalHours > 0)
                        {
                            gaps += diff.TotalHours;
                        }
                    }

                    if (!latestEnd.HasValue || t.To > latestEnd.Value) latestEnd = t.To;
                }

                // Idle time between periods is counted as break on top of the periods' own breaks.
                if (gaps > 0)
                {
                    daySummary.WorkBreak = (daySummary.WorkBreak ?? 0) + gaps;
                }

                // HoursReal adds the additional hours to the planned ones, so HoursDeviation
                // always equals the summed additional hours, e.g. 8 planned and 2 additional give
                // 10 real and 2 deviation.
                daySummary.HoursPlanned = dayOfficeShiftTimes.Sum(x => x.Y.WorkHoursPlanned);
                daySummary.HoursReal = daySummary.HoursPlanned + dayOfficeShiftTimes.Sum(x => x.Y.WorkHoursAddtional);
                daySummary.HoursDeviation = daySummary.HoursReal - daySummary.HoursPlanned;
                // One leave-taken row in any zone counts the whole date as 1.
                daySummary.LeaveTaken = dayOfficeShiftTimes.Any(x => x.Y.IsLeaveTaken) != false ? 1 : 0;

                bill.DaySummaries[dayMonth.Date] = daySummary;
            }
        }

        /// <summary>
        /// Creates one EmployeeWorkzone for each zone schedule of the billed month's month
        /// schedules, skipping objects and work zones missing from the repository. ZoneScheuduleID
        /// links each entry back to its zone schedule for CalculateWorkDays.
        /// </summary>
        private void CalculateWorkzones(EmployeeBill bill)
        {
            var result = new List<EmployeeWorkzone>();

            // Month schedules are chosen by their Month and Year fields here, unlike FindDayBefore
            // and FindDayAfter, which match on BeginTime.
            foreach (var currentMonthSchedule in SchedulingMonthDataResult.S_MonthSchedules.Where(x => x.Month == Month && x.Year == Year).ToList())
            {
                // A month schedule whose object is unknown is skipped with all its zone schedules.
                var cObject = DataRepository.C_Objects.ContainsKey(currentMonthSchedule.C_ObjectID) ? DataRepository.C_Objects[currentMonthSchedule.C_ObjectID] : null;

                if (cObject != null)
                {
                    var filteredZoneSchedules = SchedulingMonthDataResult.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == currentMonthSchedule.S_MonthScheduleID).ToList();

                    foreach (var filteredZoneSchedule in filteredZoneSchedules)
                    {
                        var filteredWorkZone = DataRepository.C_WorkZones.ContainsKey(filteredZoneSchedule.C_WorkZoneID) ? DataRepository.C_WorkZones[filteredZoneSchedule.C_WorkZoneID] : null;

                        if (filteredWorkZone != null)
                        {
                            var workZone = new EmployeeWorkzone()
                            {
                                CostUnit = cObject.CostUnit,
                                Workzone = filteredWorkZone.Number,
                                ZoneScheuduleID = filteredZoneSchedule.S_ZoneScheduleID,
                                IsJumper = filteredZoneSchedule.IsJumper.GetValueOrDefault()
                            };

                            // A missing IsJumper value counts as false.
                            result.Add(workZone);
                        }
                    }
                }
            }

            bill.EmployeeWorkzones = result;
        }

        /// <summary>
        /// Fills the bill header from the employee and creates the day entries; a missing employee
        /// number becomes 0, and the month name follows the current culture.
        /// </summary>
        private EmployeeBill CreateBill()
        {
            return new EmployeeBill()
            {
                EmployeeID = Employee.E_EmployeeID,
                EmployeeName = $"{Employee.LastName}, {Employee.FirstName}",
                EmployeeNumber = Employee.EmployeeNumber == null ? 0 : (int)Employee.EmployeeNumber,
                EmployeeDischarge = Employee.DischargeDate,
                EmployeeLimitation = Employee.LimitationDate,
                EmployeeWorkStart = Employee.DateOfWorkStart,
                Year = Year.ToString(),
                Month = new DateTime(Year, Month, 1).ToString("MMMM"),
                Days = GenerateDays(Month, Year),
            };
        }

        /// <summary>
        /// Returns one Day per date of the month keyed by that date, e.g. 30 entries for a 30-day
        /// month, or an empty dictionary when month or year is zero.
        /// </summary>
        private Dictionary<DateTime, Day> GenerateDays(short month, short year)
        {
            var days = new Dictionary<DateTime, Day>();

            if (month != 0 && year != 0)
            {
                // Stepping one day at a time until the month changes ends the loop after the last
                // day, whatever the month's length.
                for (var date = new DateTime(year, month, 1); date.Month == month; date = date.AddDays(1))
                {
                    days[date] = new Day(date);
                }
            }

            return days;
        }
    }
}
