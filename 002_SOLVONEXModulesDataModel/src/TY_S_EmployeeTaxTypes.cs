using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Steuerklasse oder Pauschalbesteuerung</summary>
public partial class TY_S_EmployeeTaxTypes
{
    /// <summary>
    /// Hand-assigned key. Row 1 must exist as the employee default.
    /// </summary>
    public short TY_S_EmployeeTaxTypeID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Fixed-length char, padded on read.
    /// </summary>
    public string TaxType { get; set; } = null!;

    public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();

    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
}
