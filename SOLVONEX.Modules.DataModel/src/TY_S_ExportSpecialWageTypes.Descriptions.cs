using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Zusatzlohnarten</summary>
public partial class TY_S_ExportSpecialWageTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>

    public string Name { get; set; } = null!;

    /// <summary>
    /// No store default is configured, so the CLR false is inserted.
    /// </summary>

}
