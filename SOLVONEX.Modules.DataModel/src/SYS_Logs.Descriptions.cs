using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Logtabelle über einzelne Prozesse</summary>
public partial class SYS_Logs
{
    /// <summary>
    /// Log key. No relations are configured.
    /// </summary>

    /// <summary>
    /// Null for entries that have no user.
    /// </summary>
    public int? U_UserID { get; set; }

    public string LogType { get; set; } = null!;

    public string? LogText { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
}
