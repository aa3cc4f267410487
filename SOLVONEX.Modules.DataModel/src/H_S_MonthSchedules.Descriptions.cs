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




    /// <summary>
    /// Snapshot of the work zone count (server default 4).
    /// </summary>

    /// <summary>eintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
}
