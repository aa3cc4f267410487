using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Prioritäten von Fehlerberichten</summary>
public partial class TY_SYS_BugPriorities
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>
    /// Optional on bug reports, so deletes null the key on tracked rows.
    /// </summary>
}
