using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Einstellungen zur Aktivierung neuer Funktionen</summary>
public partial class SYS_FeatureFlags
{
    /// <summary>
    /// The server default newid() is used when this is left empty.
    /// </summary>

    public string? FeatureDescription { get; set; }

    /// <summary>
    /// Defaults to true. False is not stored on insert through EF.
    /// </summary>
}
