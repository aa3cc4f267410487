using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Zusatzlohnarten</summary>
public partial class TY_S_ExportSpecialWageTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_S_ExportSpecialWageTypeID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// No store default is configured, so the CLR false is inserted.
    /// </summary>
    public bool IsActive { get; set; }

    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
}
