/*
 * Audit row for day schedules. Next to the audit timestamp and user it holds the date, time range,
 * craft type, holiday flag, memos, break minutes, week and year counters, billing and active
 * flags, and the source and export fields.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_DaySchedules
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;



    public int? S_ZoneSchedulesID { get; set; }

    public DateTime ForDate { get; set; }

    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }

    public byte? S_CraftTypeID { get; set; }

    public bool IsHoliday { get; set; }

    public string? Memo { get; set; }

    public short LunchPause { get; set; }

    public bool IsNewSchedule { get; set; }

    public int? WeekCount { get; set; }

    public int? YearCount { get; set; }


    public string? SupervisorMemo { get; set; }

    public bool IsReadyForBilling { get; set; }

    public int? DestWorkZonesID { get; set; }

    public int? C_ObjectID_Source { get; set; }

    public bool IsActive { get; set; }


    /// <summary>
    /// S_CraftTypeID_Source and C_WorkZoneID_Source sit beside S_CraftTypeID and mirror the
    /// override columns of S_DaySchedules.
    /// </summary>
    public byte? S_CraftTypeID_Source { get; set; }

    public int? C_WorkZoneID_Source { get; set; }

    public short? TY_S_ExportSpecialWageTypeID { get; set; }

    public bool WayCompensation { get; set; }
}
