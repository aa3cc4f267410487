/*
 * Describes one zone schedule row of the printed factor list: its object, work zone, source
 * schedules, scaled weekly hours and cycle label.
 */
using System;
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.FactorList.Print.Model;

public class EmployeeZone
    {
        public bool IsDefaultCostUnit { get; set; }
        
        public S_MonthSchedules MonthSchedule { get; set; }

        public C_Objects Object { get; set; }

        public string RuleType { get; set; }

        public List<S_WeekDaySchedules> WeekSchedules { get;  internal set; }

        public double WeekWorkTime { get; set; }

        public C_WorkZones Workzone { get; set; }

        public S_ZoneSchedules ZoneSchedule { get; set; }

        public RuleTypeFactor RuleTypeFactor { get;  internal set; }

        /// <summary>
        /// Filled only for non-jumper zones, one hours text per day; being getter-only, callers add
        /// entries rather than replace the dictionary.
        /// </summary>
        public Dictionary<DayOfWeek, string> WeekRules { get; } = new();
    }
