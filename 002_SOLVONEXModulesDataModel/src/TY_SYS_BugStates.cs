using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>Status von Fehlerberichten</summary>
public partial class TY_SYS_BugStates
{
    /// <summary>
    /// Hand-assigned key. Row 1 must exist, as bug reports default to it.
    /// </summary>
    public short TY_SYS_BugStateID { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Deleting a state fails while tracked bugs use it.
    /// </summary>
    public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
}
