using System;
using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

public partial class TY_S_SumTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_S_SumTypeID { get; set; }

    public string Name { get; set; }

    public string SumPrefix { get; set; }

    /// <summary>
    /// Marks sums that count as negative.
    /// </summary>
    public bool MinusValue { get; set; }

    public DateTime ValueFrom { get; set; }

    /// <summary>
    /// Null means open-ended validity.
    /// </summary>
    public DateTime? ValueTill { get; set; }

    public virtual ICollection<S_ZoneScheduleSumCorrections> S_ZoneScheduleSumCorrections { get; set; } = new List<S_ZoneScheduleSumCorrections>();

    public virtual ICollection<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; set; } = new List<TY_S_WageTypes_SumTypes>();
}
