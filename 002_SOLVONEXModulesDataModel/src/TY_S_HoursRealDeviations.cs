using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Abnormitätskennung</summary>
public partial class TY_S_HoursRealDeviations
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_S_HoursRealDeviationID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>vorgegebenes Lohnergebnis</summary>
    public short TY_S_WageTypeID { get; set; }

    public virtual ICollection<S_DaySchedules> S_DaySchedules { get; set; } = new List<S_DaySchedules>();

    public virtual TY_S_WageTypes TY_S_WageType { get; set; } = null!;
}
