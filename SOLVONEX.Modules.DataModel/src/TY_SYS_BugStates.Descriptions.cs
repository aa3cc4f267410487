using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>Status von Fehlerberichten</summary>
public partial class TY_SYS_BugStates
{
    /// <summary>
    /// Hand-assigned key. Row 1 must exist, as bug reports default to it.
    /// </summary>


    /// <summary>
    /// Deleting a state fails while tracked bugs use it.
    /// </summary>
}
