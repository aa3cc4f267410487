using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Versionsverwaltung</summary>
public partial class SYS_VersionLog
{
    /// <summary>
    /// Version key. Bug reports reference it through SYS_VersionLogID.
    /// </summary>
    public int SYS_VersionLogID { get; set; }

    public short MajorVersion { get; set; }

    public short MinorVersion { get; set; }

    public string Version { get; set; } = null!;

    /// <summary>
    /// Server sysdatetime() when not set.
    /// </summary>
    public DateTime H_CreationDate { get; set; }

    public string ChangeLog { get; set; } = null!;

    public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
}
