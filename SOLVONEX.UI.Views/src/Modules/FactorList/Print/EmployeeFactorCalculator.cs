/*
 * Builds a printable per-employee summary of scheduled weekly hours for one month. Calculate
 * stores its inputs on the instance and then runs four steps in order: header data, one
 * EmployeeZone per zone schedule of that month's schedules, the rounded sum of zone hours, and the
 * count of weekdays carrying hours. The last two steps read the EmployeeZones list produced by
 * CalculateZones, so the order matters, and each call overwrites the inputs stored by the previous
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;

namespace SOLVONEX.UI.Views.Modules.FactorList.Print;

public class EmployeeFactorCalculator
{
    public IDataRepository DataRepository { get; set; }

    public E_Employees Employee { get; set; }

    public short Month { get; set; }

    public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }

    public short Year { get; set; }

    public EmployeeFactors Calculate(E_Employees employee, short month, short year,
        ISchedulingMonthDataResult schedulingMonthDataResult, IDataRepository dataRepository)
    {
        Employee = employee;
        Month = month;
        Year = year;
        SchedulingMonthDataResult = schedulingMonthDataResult;
        DataRepository = dataRepository;
        var employeeFactors = CreateEmployeeFactors();
        CalculateZones(employeeFactors);
        CalculateTotals(employeeFactors);
        CalculateWeekWorkDays(employeeFactors);
        return employeeFactors;
    }

    private void CalculateWeekWorkDays(EmployeeFactors factors)
    {
        // Counts distinct days of the week found in any zone's WeekRules, from 0 to 7; e.g. zone A
        // on Monday and Wednesday plus zone B on Wednesday and Friday gives 3. Jumper zones write
        // no WeekRules and so add no days.
        double wwd = 0;
        foreach (var day in Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>())
        {
            if (factors.EmployeeZones.Where(x => x.WeekRules.ContainsKey(day)).ToList().Any())
            {
                wwd = wwd + 1;
            }
        }

        factors.TotalWeekWorkDays = wwd;
    }


    private void CalculateTotals(EmployeeFactors factors)
    {
        // Sums the already rounded zone values and rounds once more; e.g. 4.60 + 2.30 + 10.00
        // gives 16.90.
        factors.TotalWeekWorkTime = Math.Round(factors.EmployeeZones.Sum(x => x.WeekWorkTime), 2, MidpointRounding.AwayFromZero);
    }

    private void CalculateZones(EmployeeFactors factors)
    {
        var zones = new List<EmployeeZone>();

        // Nur Monatspläne
        var currentMonthSchedules = SchedulingMonthDataResult.S_MonthSchedules.Where(x => x.Month == Month && x.Year == Year).ToList();

        // An employee without an object ID looks up -1; if that key is absent, defaultCostUnit
        // stays null.
        DataRepository.C_Objects.TryGetValue(Employee.C_ObjectID ?? -1, out var defaultCostUnit);
        foreach (var currentMonthSchedule in currentMonthSchedules)
        {
            DataRepository.C_Objects.TryGetValue(currentMonthSchedule.C_ObjectID, out var costUnit);
            // Month schedules whose object is not in the repository are skipped together with all
            // their zones.
            if (costUnit != null)
            {
                var currentZoneSchedules = SchedulingMonthDataResult.S_ZoneSchedules
                    .Where(x => x.S_MonthScheduleID == currentMonthSchedule.S_MonthScheduleID).ToList();

                foreach (var zoneSchedule in currentZoneSchedules)
                {
                    DataRepository.C_WorkZones.TryGetValue(zoneSchedule.C_WorkZoneID, out var workzone);
                    if (workzone != null)
                    {
                        // Only day entries with positive hours are kept, so the later
                        // HoursTotal.Value sum never meets null.
                        var weekSchedules = SchedulingMonthDataResult.S_WeekDaySchedules.Where(x =>
                            x.S_ZoneScheduleID == zoneSchedule.S_ZoneScheduleID &&
                            (x.HoursTotal ?? 0) > 0).ToList();

                        // Default status compares the CostUnit values of the schedule's object and
                        // the employee's own object, not the objects themselves.
                        var zone = new EmployeeZone
                        {
                            Object = costUnit,
                            Workzone = workzone,
                            ZoneSchedule = zoneSchedule,
                            MonthSchedule = currentMonthSchedule,
                            WeekSchedules = weekSchedules,
                            IsDefaultCostUnit = costUnit.CostUnit == defaultCostUnit?.CostUnit
                        };

                        double weekWorkTime = weekSchedules.Any() ? weekSchedules.Sum(x => x.HoursTotal.Value) : 0;

                        // Anything but an explicit false counts as a jumper: the weekly hours stay
                        // unscaled, the rule is weekly and no per-day WeekRules are written.
                        if (zoneSchedule.IsJumper != false)
                        {
                            zone.RuleType = "Springer";
                            zone.RuleTypeFactor = RuleTypeFactor.Weekly;
                        }
                        else
                        {
                            string ruleType = "jede Woche";
                            RuleTypeFactor ruleTypeFactor = RuleTypeFactor.Weekly;
                            // Without a cycle ID, without IsCycleEven, or with a cycle other than
                            // the two below, the zone keeps the weekly rule and its full hours.
                            if (zoneSchedule.TY_S_WeekCycleID.HasValue)
                            {
                                if (zoneSchedule.IsCycleEven != null)
                                {
                                    var weekCycles = (SharedLibrary.GlobalEnums.WeekCycles)zoneSchedule.TY_S_WeekCycleID.Value;
                                    switch (weekCycles)
                                    {
                                        case SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                            ruleType = "14-tägig" + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                            // Example: 10 weekly hours become 10 / 4.35 * 2 ≈
                                            // 4.5977, stored after rounding as 4.60.
                                            weekWorkTime = weekWorkTime / 4.35f * 2;
                                            ruleTypeFactor = zoneSchedule.IsCycleEven.Value ? RuleTypeFactor.TwoWeeksEven : RuleTypeFactor.TwoWeeksOdd;
                                            break;
                                        case SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                            ruleType = "1x monatlich " + (zoneSchedule.IsCycleEven.Value ? " ger. KW" : " ung. KW");
                                            // Example: 10 weekly hours become 10 / 4.35 ≈ 2.2989,
                                            // stored as 2.30; the even/odd flag changes only the
                                            // label here, not the factor.
                                            weekWorkTime = weekWorkTime / 4.35f;
                                            ruleTypeFactor = RuleTypeFactor.OnceInMonth;
                                            break;
                                    }
                                }
                            }

                            zone.RuleType = ruleType;
                            zone.RuleTypeFactor = ruleTypeFactor;
                            foreach (var weekschedule in weekSchedules)
                            {
                                // Entries are keyed by day of week, so a later entry for the same
                                // day overwrites an earlier one; 7.5 hours gives "7.50h" with the
                                // current culture's decimal separator.
                                if (weekschedule.HoursTotal != null)
                                    zone.WeekRules[(DayOfWeek)weekschedule.DayOfWeek] = $"{weekschedule.HoursTotal.Value:F}h";
                            }
                        }

                        zone.WeekWorkTime = Math.Round(weekWorkTime, 2, MidpointRounding.AwayFromZero);
                        zones.Add(zone);
                    }
                }
            }
        }

        factors.EmployeeZones = zones;
    }

    private string WeekDay(DayOfWeek dayOfWeek)
    {
        return dayOfWeek switch
        {
            DayOfWeek.Monday => "mo",
            DayOfWeek.Tuesday => "di",
            DayOfWeek.Wednesday => "mi",
            DayOfWeek.Thursday => "do",
            DayOfWeek.Friday => "fr",
            DayOfWeek.Saturday => "sa",
            DayOfWeek.Sunday => "so",
            _ => throw new InvalidOperationException()
        };
    }

    private EmployeeFactors CreateEmployeeFactors()
    {
        var v = new EmployeeFactors
        {
            EmployeeID = Employee.E_EmployeeID,
            Name = string.Format("{0}, {1}", Employee.LastName, Employee.FirstName),
            Number = Employee.EmployeeNumber ?? 0
        };
        // Repeats the lookup from CalculateZones; a missing object shows the fixed text "fehlt"
        // instead of a cost unit.
        DataRepository.C_Objects.TryGetValue(Employee.C_ObjectID ?? -1, out var defaultCostUnit);

        v.DefaultCostUnit = defaultCostUnit != null ? defaultCostUnit.CostUnit.ToString() : "fehlt";
        v.Year = Year.ToString();
        // The month name uses the current culture's full month format; a Month outside 1 to 12
        // makes the DateTime constructor throw.
        v.Month = new DateTime(Year, Month, 1).ToString("MMMM");
        return v;
    }
}
