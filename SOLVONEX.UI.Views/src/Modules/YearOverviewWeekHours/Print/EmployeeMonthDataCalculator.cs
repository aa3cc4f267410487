/*
 * Builds one employee's figures for a printed month overview of week hours from the scheduling
 * data of one month and year. Calculate stores its arguments in properties that the private steps
 * read, then runs the steps in a fixed order: header fields, one EmployeeZone per known cost unit
 * and work zone schedule, the rounded weekly total, and the count of weekdays carrying hours. The
 * total and the day count read the zones built before them, so the order cannot change.
 */
using System.Collections.Generic;
using System.Linq;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print;
public class EmployeeMonthDataCalculator
{
    public IDataRepository DataRepository { get; set; }
    public E_Employees Employee { get; set; }
    public short Month { get; set; }
    public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }
    public short Year { get; set; }

    public EmployeeFactors Calculate(E_Employees employee, short month, short year, ISchedulingMonthDataResult schedulingMonthDataResult, IDataRepository dataRepository)
    {
        Employee = employee;
        Month = month;
        Year = year;
        SchedulingMonthDataResult = schedulingMonthDataResult;
        DataRepository = dataRepository;

        EmployeeFactors factors = CreateEmployeeFactors();
        CalculateZones(factors);
        CalculateTotals(factors);
        CalculateWeekWorkDays(factors);

        return factors;
    }

    /// <summary>
    /// Counts the distinct weekdays, from 0 to 7, that have an hour entry in any zone. Example: one
    /// zone with Monday and Tuesday and another with Tuesday and Wednesday gives 3.
    /// </summary>
    private void CalculateWeekWorkDays(EmployeeFactors factors)
    {
        double sumOfWorkingDays = 0;

        foreach (System.DayOfWeek day in System.Enum.GetValues(typeof(System.DayOfWeek)).Cast<System.DayOfWeek>())
        {
            if (factors.EmployeeZones.Where(x => x.WeekRules.ContainsKey(day)).ToList().Any())
                sumOfWorkingDays++;
        }
        factors.TotalWeekWorkDays = sumOfWorkingDays;
    }

    private void CalculateTotals(EmployeeFactors factors)
    {
        // Sums the zone values, which are already rounded, and rounds again to two decimals with
        // midpoints away from zero; with no zones the total is 0.
        factors.TotalWeekWorkTime = System.Math.Round(factors.EmployeeZones.Sum(x => x.WeekWorkTime), 2, System.MidpointRounding.AwayFromZero);
    }

    private void CalculateZones(EmployeeFactors factors)
    {
        List<EmployeeZone> employeeZones = new List<EmployeeZone>();
        // Only schedules for the requested month and year count.
        List<S_MonthSchedules> monthSchedules = SchedulingMonthDataResult.S_MonthSchedules.Where(x => x.Month == Month && x.Year == Year).ToList();
        // A missing employee object ID becomes -1, so the lookup finds nothing and mainCostUnit
        // stays null.
        DataRepository.C_Objects.TryGetValue(Employee.C_ObjectID ?? -1, out C_Objects mainCostUnit);

        foreach (S_MonthSchedules currentMonthSchedule in monthSchedules)
        {
            DataRepository.C_Objects.TryGetValue(currentMonthSchedule.C_ObjectID, out C_Objects curCostUnit);
            // A schedule whose object is not in the repository is skipped together with all of its
            // zone schedules.
            if (curCostUnit == null)
                continue;

            foreach (S_ZoneSchedules zoneSchedule in SchedulingMonthDataResult.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == currentMonthSchedule.S_MonthScheduleID).ToList())
            {
                DataRepository.C_WorkZones.TryGetValue(zoneSchedule.C_WorkZoneID, out C_WorkZones curWorkzone);
                if (curWorkzone == null)
                    continue;

                // Only weekday entries with positive hours are kept; a null HoursTotal fails the
                // comparison and is dropped, so the later .Value is never null.
                List<S_WeekDaySchedules> curWeekDaySchedules = SchedulingMonthDataResult.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID && x.HoursTotal > 0).ToList();

                // IsDefaultCostUnit is false whenever the employee has no main cost unit, because
                // the comparison is then made against null.
                EmployeeZone employeeZone = new EmployeeZone()
                {
                    Object = curCostUnit,
                    Workzone = curWorkzone,
                    ZoneSchedule = zoneSchedule,
                    MonthSchedule = currentMonthSchedule,
                    WeekSchedules = curWeekDaySchedules,
                    IsDefaultCostUnit = curCostUnit.CostUnit == mainCostUnit?.CostUnit
                };

                double workTime = curWeekDaySchedules.Any() ? curWeekDaySchedules.Sum(x => x.HoursTotal.Value) : 0;
                if (zoneSchedule.IsJumper == false)
                {
                    string curRuleType = "jede Woche";
                    RuleTypeFactor ruleFactornTypeFactor = RuleTypeFactor.Weekly;
                    // A cycle applies only when both the cycle ID and the even/odd flag are set;
                    // otherwise, or for any other cycle value, the zone counts as weekly at full
                    // hours.
                    if (zoneSchedule.TY_S_WeekCycleID.HasValue)
                    {
                        if (zoneSchedule.IsCycleEven != null)
                        {
                            SharedLibrary.GlobalEnums.WeekCycles cycle = (SharedLibrary.GlobalEnums.WeekCycles)zoneSchedule.TY_S_WeekCycleID.Value;
                            switch (cycle)
                            {
                                case SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                    curRuleType = "14-tägig" + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                    // Example: 8 weekly hours become 8 / 4.35 * 2, about 3.68.
                                    workTime = (workTime / 4.35F) * 2;
                                    ruleFactornTypeFactor = zoneSchedule.IsCycleEven.Value ? RuleTypeFactor.TwoWeeksEven : RuleTypeFactor.TwoWeeksOdd;
                                    break;
                                case SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                    curRuleType = "1x monatlich " + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                    // Example: 8 hours become 8 / 4.35, about 1.84.
                                    workTime = (workTime / 4.35F);
                                    ruleFactornTypeFactor = RuleTypeFactor.OnceInMonth;
                                    break;
                            }
                        }
                    }

                    employeeZone.RuleType = curRuleType;
                    employeeZone.RuleTypeFactor = ruleFactornTypeFactor;

                    // Labels use fixed two-decimal formatting in the current culture, so 7.5 gives
                    // "7.50h" with that culture's separator; the stored day number is cast
                    // directly to DayOfWeek.
                    foreach (S_WeekDaySchedules weekDaySchedule in curWeekDaySchedules)
                    {
                        if (weekDaySchedule.HoursTotal.HasValue)
                            employeeZone.WeekRules[(System.DayOfWeek)weekDaySchedule.DayOfWeek] = $"{weekDaySchedule.HoursTotal.Value:F}h";
                    }
                }
                else
                {
                    // Jumper zones get no WeekRules and no cycle scaling. Their full weekday hours
                    // still go into WeekWorkTime, but they never add to TotalWeekWorkDays.
                    employeeZone.RuleType = "Springer";
                    employeeZone.RuleTypeFactor = RuleTypeFactor.Weekly;
                }
                // Rounded per zone to two decimals, with midpoints away from zero.
                employeeZone.WeekWorkTime = System.Math.Round(workTime, 2, System.MidpointRounding.AwayFromZero);
                employeeZones.Add(employeeZone);
            }
        }

        factors.EmployeeZones = employeeZones;
    }

    /// <summary>
    /// Maps each weekday to a two-letter label; any other value throws InvalidOperationException.
    /// </summary>
    private string WeekDay(System.DayOfWeek dayOfWeek)
    {
        switch (dayOfWeek)
        {
            case System.DayOfWeek.Monday: return "mo";
            case System.DayOfWeek.Tuesday: return "di";
            case System.DayOfWeek.Wednesday: return "mi";
            case System.DayOfWeek.Thursday: return "do";
            case System.DayOfWeek.Friday: return "fr";
            case System.DayOfWeek.Saturday: return "sa";
            case System.DayOfWeek.Sunday: return "so";
            default: throw new System.InvalidOperationException();
        }
    }

    private EmployeeFactors CreateEmployeeFactors()
    {
        EmployeeFactors employeeFactors = new EmployeeFactors()
        {
            EmployeeID = Employee.E_EmployeeID,
            Name = $"{Employee.LastName}, {Employee.FirstName}",
            Number = Employee.EmployeeNumber.GetValueOrDefault()
        };
        // Repeats the main cost unit lookup with -1 for a missing ID; when nothing is found,
        // DefaultCostUnit gets a fixed fallback label instead of a number.
        DataRepository.C_Objects.TryGetValue(Employee.C_ObjectID.GetValueOrDefault(-1), out C_Objects mainCostUnit);
        employeeFactors.DefaultCostUnit = mainCostUnit?.CostUnit.ToString() ?? "fehlt";
        employeeFactors.Year = Year;
        employeeFactors.Month = Month;
        return employeeFactors;
    }
}
