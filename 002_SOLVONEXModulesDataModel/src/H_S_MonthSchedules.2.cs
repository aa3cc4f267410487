using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_MonthSchedules
{
    /// <summary>
    /// Time of the audited change to a month schedule.
    /// </summary>
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;

    public string AuditType { get; set; } = null!;

    public int S_MonthScheduleID { get; set; }

    public int C_ObjectID { get; set; }

    /// <summary>
    /// Snapshot of the work zone count (server default 4).
    /// </summary>
    public int WorkZoneCount { get; set; }

    /// <summary>eintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }
}
