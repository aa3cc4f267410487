/*
 * Describes one cost unit and work zone schedule of an employee, with its rule label, weekly hours
 * and an hour text for each weekday.
 */
using SOLVONEX.Modules.DataModel;
using System;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
public class EmployeeZone
{
    public bool IsDefaultCostUnit { get; set; }
    public S_MonthSchedules MonthSchedule { get; set; }
    public C_Objects Object { get; set; }
    /// <summary>
    /// Key pairs the cost unit with the work zone number; it throws NullReferenceException if
    /// Object or Workzone is null.
    /// </summary>
    public Tuple<int, string> Key { get { return Tuple.Create(Object.CostUnit, Workzone.Number); } }
    public string RuleType { get; set; }
    public List<S_WeekDaySchedules> WeekSchedules { get; internal set; }
    public double WeekWorkTime { get; set; }
    public C_WorkZones Workzone { get; set; }
    public S_ZoneSchedules ZoneSchedule { get; set; }
    public Dictionary<DayOfWeek, string> WeekRules { get; } = new Dictionary<DayOfWeek, string>();

    public RuleTypeFactor RuleTypeFactor { get; internal set; }
}
