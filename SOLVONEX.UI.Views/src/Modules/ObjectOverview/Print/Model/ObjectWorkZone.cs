/*
 * Describes one work zone of an object for one month as one table row: the zone, an optional
 * employee, rule text, per-weekday rule strings and week and month hours.
 */
using SOLVONEX.Modules.DataModel;
using System;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model
{
    public class ObjectWorkZone
    {
        public S_MonthSchedules MonthSchedule { get; set; } = null!;
        public string RuleType { get; set; } = null!;
        public List<S_WeekDaySchedules> WeekSchedules { get; internal set; } = null!;
        public double WeekWorkTime { get; set; }
        public double MonthWorkTime { get; set; }
        public C_WorkZones Workzone { get; set; } = null!;
        public S_ZoneSchedules ZoneSchedule { get; set; } = null!;
        public E_Employees? Employee { get; set; } = null!;
        public RuleTypeFactor RuleTypeFactor { get; internal set; }
        /// <summary>
        /// Initialized here and get-only, so it is never null; a weekday missing from the
        /// dictionary leaves that day's cell empty in the printed row.
        /// </summary>
        public Dictionary<DayOfWeek, string> WeekRules { get; } = new();
    }
}
