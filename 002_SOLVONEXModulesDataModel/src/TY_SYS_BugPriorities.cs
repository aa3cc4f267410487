using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Prioritäten von Fehlerberichten</summary>
public partial class TY_SYS_BugPriorities
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_SYS_BugPriorityID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Optional on bug reports, so deletes null the key on tracked rows.
    /// </summary>
    public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
}
