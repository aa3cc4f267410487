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

    /// <summary>Erfasser</summary>

    /// <summary>Titel</summary>
    public string Title { get; set; }

    /// <summary>Beschreibung des Fehlers</summary>
    public string Description { get; set; }

    /// <summary>Erfassungsdatum</summary>
    public DateTime EntryDate { get; set; }

    /// <summary>Screenshot setzen</summary>
    public byte[] TimeScheduleScreenshot { get; set; }

    /// <summary>Status des Bugs</summary>

    /// <summary>Version im der Bug korrigiert wurde</summary>
    public int? SYS_VersionLogID_Target { get; set; }

    /// <summary>Priorität der Softwarefehlers</summary>

    /// <summary>Kommentar des Supervisors</summary>
    public string Comment { get; set; }

    /// <summary>Fehlereintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>Abstimmungsergebnis Wichtigkeit</summary>
    public int? VotePoints { get; set; }

    /// <summary>Version in dem der Bug eingebracht wurde</summary>

    /// <summary>Interne Bug-Id</summary>
    public string BugNumber { get; set; }


    /// <summary>
    /// Optional, tied to SYS_VersionLogID.
    /// </summary>


    /// <summary>
    /// Deleting the state fails while tracked bugs use it.
    /// </summary>

}
