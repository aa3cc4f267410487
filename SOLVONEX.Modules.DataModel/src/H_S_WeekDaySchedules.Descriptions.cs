/*
 * Audit row for weekday schedules: audit timestamp and user, zone schedule id, start and end
 * values, and active flag.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_WeekDaySchedules
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;



    public int S_ZoneSchedulesID { get; set; }


    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }


    public bool IsActive { get; set; }

}
