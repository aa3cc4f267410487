using System;
using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>Fehlerberichte</summary>
public partial class SYS_BugReport
{
    /// <summary>
    /// Bug key. Writes fire the mail trigger and the audit trigger.
    /// </summary>
    public int SYS_BugReportID { get; set; }

    /// <summary>Erfasser</summary>
    public int U_UserID { get; set; }

    /// <summary>Titel</summary>
    public string Title { get; set; }

    /// <summary>Beschreibung des Fehlers</summary>
    public string Description { get; set; }

    /// <summary>Erfassungsdatum</summary>
    public DateTime EntryDate { get; set; }

    /// <summary>Screenshot setzen</summary>
    public byte[] TimeScheduleScreenshot { get; set; }

    /// <summary>Status des Bugs</summary>
    public short TY_SYS_BugStateID { get; set; }

    /// <summary>Version im der Bug korrigiert wurde</summary>
    public int? SYS_VersionLogID_Target { get; set; }

    /// <summary>Priorität der Softwarefehlers</summary>
    public short? TY_SYS_BugPriorityID { get; set; }

    /// <summary>Kommentar des Supervisors</summary>
    public string Comment { get; set; }

    /// <summary>Fehlereintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>Abstimmungsergebnis Wichtigkeit</summary>
    public int? VotePoints { get; set; }

    /// <summary>Version in dem der Bug eingebracht wurde</summary>
    public int? SYS_VersionLogID { get; set; }

    /// <summary>Interne Bug-Id</summary>
    public string BugNumber { get; set; }

    public virtual ICollection<SYS_BugComments> SYS_BugComments { get; set; } = new List<SYS_BugComments>();

    /// <summary>
    /// Optional, tied to SYS_VersionLogID.
    /// </summary>
    public virtual SYS_VersionLog SYS_VersionLog { get; set; }

    public virtual TY_SYS_BugPriorities TY_SYS_BugPriority { get; set; }

    /// <summary>
    /// Deleting the state fails while tracked bugs use it.
    /// </summary>
    public virtual TY_SYS_BugStates TY_SYS_BugState { get; set; }

    public virtual U_Users U_User { get; set; } = null!;
}
