/*
 * Builds a printable overview of one object for a given month and year. Calculate stores its
 * arguments in the public properties, creates the header record from the object, then fills in
 * work zones and finally their totals. A zone is taken from each zone schedule of a month schedule
 * for that month and year whose object and work zone exist in the repository and whose positive
 * weekday hours sum above zero. Weekly hours are scaled by the zone's week cycle, while month
 * hours are counted from the real weekdays of the calendar month.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;
using SOLVONEX.SharedLibrary.GlobalEnums;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print;

public class ObjectOverviewDetailCalculator
{
    /// <summary>
    /// Calculate the month
    /// </summary>
    public short Month{ get; set; }
    /// <summary>
    /// Calculate the year
    /// </summary>
    public short Year{ get; set; }

    /// <summary>
    /// Required Object
    /// </summary>
    public C_Objects Object { get; set; }
    /// <summary>
    /// Requred Zones
    /// </summary>
    public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }

    /// <summary>
    /// DataRepository 
    /// </summary>
    public IDataRepository DataRepository { get; set; }

    /// <summary>
    /// Calculates 
    /// </summary>
    public Model.ObjectOverviewDetail Calculate(C_Objects cObject, short month, short year, ISchedulingMonthDataResult schedulingMonthDataResult, IDataRepository dataRepository)
    {
        // The helpers read these properties instead of parameters, so they must be assigned first;
        // each call overwrites the values left by the previous one.
        Object = cObject;
        SchedulingMonthDataResult = schedulingMonthDataResult;
        DataRepository = dataRepository;
        Month = month;
        Year = year;
        var overviewDetail = CreateObjectOverviewDetails();
        // CalculateTotals sums ObjectWorkZones, so the zones must be filled before it runs.
        CalculateZones(overviewDetail); 
        CalculateTotals(overviewDetail);
        return overviewDetail;
    }

    private void CalculateTotals(Model.ObjectOverviewDetail objectOverviewDetail)
    {
        // An empty zone list sums to 0. Rounding keeps two decimals with halves away from zero,
        // e.g. 0.125 becomes 0.13.
        objectOverviewDetail.TotalWeekWorkTime = Math.Round(objectOverviewDetail.ObjectWorkZones.Sum(x => x.WeekWorkTime), 2, MidpointRounding.AwayFromZero);
        objectOverviewDetail.TotalMonthWorkTime = Math.Round(objectOverviewDetail.ObjectWorkZones.Sum(x => x.MonthWorkTime),2,MidpointRounding.AwayFromZero);
    }
   
    private void CalculateZones(Model.ObjectOverviewDetail objectOverviewDetail)
    {
        var objectWorkZones = new List<ObjectWorkZone>();

        // Only month and year are matched here; each schedule's object is checked against the
        // repository in the loop.
        var monthSchedules = SchedulingMonthDataResult.S_MonthSchedules.Where(x => x.Month == Month && x.Year == Year).ToList();
        var startDayCounter = 1;
        // Counts the days from the last day of the month: for February 2024, March 1 minus one day
        // is February 29, giving the 29 dates from February 1 to 29.
        var monthDaysInRange = Enumerable.Range(startDayCounter,new DateTime((int)Year, (int)Month, 1).AddMonths(1).AddDays(-1).Day).Select(x => new DateTime((int)Year, (int)Month, x)).ToList();
        // Every weekday occurs four or five times in any month (February 2024 has five Thursdays,
        // four of each other day), so the later lookup by weekday finds every value from Sunday to
        // Saturday.
        var daysGroupedByWeekday = monthDaysInRange.GroupBy(x => x.DayOfWeek).ToDictionary(x => x.Key, x => x.Count());

        foreach(var currentMonthSchedule in monthSchedules)
        {
            // The object is only used as an existence check; month schedules whose object is
            // missing are skipped.
            DataRepository.C_Objects.TryGetValue(currentMonthSchedule.C_ObjectID, out var monthObject);
            if (monthObject is not null)
            {
                var zoneSchedules = SchedulingMonthDataResult.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == currentMonthSchedule.S_MonthScheduleID).ToList();
                foreach (var zoneSchedule in zoneSchedules)
                {
                    // A schedule without an employee looks up -1; the employee may then stay null
                    // and the zone is still added.
                    DataRepository.E_Employees.TryGetValue(zoneSchedule.E_EmployeeID.GetValueOrDefault(-1), out var employee);
                    DataRepository.C_WorkZones.TryGetValue(zoneSchedule.C_WorkZoneID, out var workZone);
                    if (workZone is not null)
                    {
                        // A null HoursTotal compares false with > 0, so entries with null or zero
                        // hours are dropped.
                        var weekSchedules = SchedulingMonthDataResult.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID && x.HoursTotal > 0).ToList();
                        var weekWorkTime = weekSchedules.Any() ? weekSchedules.Sum(x => x.HoursTotal.GetValueOrDefault()) : 0d;
                        RuleTypeFactor factor = RuleTypeFactor.Weekly;
                        if (weekWorkTime > 0)
                        {
                            var objectWorkZone = new Model.ObjectWorkZone
                            {
                                Employee = employee,
                                Workzone = workZone,
                                ZoneSchedule = zoneSchedule,
                                MonthSchedule = currentMonthSchedule,
                                WeekSchedules = weekSchedules,
                            };
                            string ruleString = "jede Woche";
                            // Both values are needed; otherwise the zone stays weekly with the
                            // default label and unchanged weekly hours.
                            if (zoneSchedule.TY_S_WeekCycleID.HasValue && zoneSchedule.IsCycleEven.HasValue)
                            {
                                switch (zoneSchedule.TY_S_WeekCycleID)
                                {
                                    case (int)WeekCycles.TwoWeeks:
                                        ruleString = "14-tägig" + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                        // E.g. 10 weekly hours become 10 / 4.35 * 2 ≈ 4.5977,
                                        // shown as 4.60 after rounding.
                                        weekWorkTime = (weekWorkTime / 4.35f) * 2;
                                        factor = zoneSchedule.IsCycleEven.Value ? RuleTypeFactor.TwoWeeksEven : RuleTypeFactor.TwoWeeksOdd;
                                        break;
                                    case (int)WeekCycles.OnceInMonth:
                                        ruleString = "1x monatlich " + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                        // E.g. 10 weekly hours become 10 / 4.35 ≈ 2.2989, shown as
                                        // 2.30.
                                        weekWorkTime /= 4.35f;
                                        factor = RuleTypeFactor.OnceInMonth;
                                        break;
                                    default:
                                        break;
                                }
                            }
                           
                            objectWorkZone.RuleType = ruleString;
                            objectWorkZone.RuleTypeFactor = factor;
                            double actualMonthWorkTime = 0;
                            foreach (var weekSchedule in weekSchedules)
                            {
                                if (weekSchedule.HoursTotal.HasValue)
                                {
                                    var weekDay = (DayOfWeek)weekSchedule.DayOfWeek;
                                    var hoursTotal = weekSchedule.HoursTotal.Value;
                                    // Formats two decimals in the current culture; a later entry
                                    // for the same weekday replaces the label, although both
                                    // entries still add to the month hours.
                                    objectWorkZone.WeekRules[weekDay] = $"{hoursTotal:F}h";
                                    double divider = 0D;
                                    // Month hours per entry: once-a-month zones count the hours
                                    // once, weekly zones multiply by how often the weekday occurs,
                                    // e.g. 2 hours on Thursdays in February 2024 gives 2 * 5 = 10.
                                    switch (factor)
                                    {
                                        case RuleTypeFactor.OnceInMonth:
                                            divider = hoursTotal;
                                            break;
                                        case RuleTypeFactor.TwoWeeksEven:
                                            // Only dates of this weekday for which
                                            // IsCalendarWeekEven returns true are counted; the odd
                                            // case below counts the rest.
                                            divider = (monthDaysInRange.Count(x => x.DayOfWeek == weekDay && x.IsCalendarWeekEven()) * hoursTotal);
                                            break;
                                        case RuleTypeFactor.TwoWeeksOdd:
                                            divider = (monthDaysInRange.Count(x => x.DayOfWeek == weekDay && !x.IsCalendarWeekEven()) * hoursTotal);
                                            break;
                                        case RuleTypeFactor.Weekly:
                                            divider = weekSchedule.HoursTotal.Value * daysGroupedByWeekday[weekDay];
                                            break;
                                        default:
                                            break;
                                    }
                                    // Each entry is rounded before adding, and the sum is rounded
                                    // again when stored.
                                    actualMonthWorkTime += Math.Round(divider, 2, MidpointRounding.AwayFromZero);
                                }
                            }
                            objectWorkZone.WeekWorkTime = Math.Round(weekWorkTime, 2, MidpointRounding.AwayFromZero);
                            objectWorkZone.MonthWorkTime = Math.Round(actualMonthWorkTime, 2, MidpointRounding.AwayFromZero);
                            objectWorkZones.Add(objectWorkZone);
                        }
                    }
                }
            }
        }
        objectOverviewDetail.ObjectWorkZones = objectWorkZones;
    }

    private ObjectOverviewDetail CreateObjectOverviewDetails()
    {
        // The display name joins cost unit and object name with " - ".
        return new ObjectOverviewDetail
        {
            ObjectID = Object.C_ObjectID,
            Name = $"{Object.CostUnit} - {Object.Name}",
            CostUnit = Object.CostUnit,
            Year = Year.ToString(),
            Month = new DateTime((int)Year, (int)Month, 1).ToString("MMMM"),
        };

    }
}
