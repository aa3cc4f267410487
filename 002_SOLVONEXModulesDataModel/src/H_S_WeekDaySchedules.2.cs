using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_WeekDaySchedules
{
    /// <summary>
    /// Time of the audited change.
    /// </summary>
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;

    public string AuditType { get; set; } = null!;

    public int S_WeekDayScheduleID { get; set; }

    public int S_ZoneSchedulesID { get; set; }

    /// <summary>
    /// Day of week stored as a byte. The numbering is set by the writing code.
    /// </summary>
    public byte DayOfWeek { get; set; }

    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }

    public byte? S_CraftTypeID { get; set; }

    public bool IsActive { get; set; }

    public DateTime H_Created { get; set; }
}
