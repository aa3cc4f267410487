using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Dokumenttypen für Mitarbeiter</summary>
public partial class TY_E_EmployeeFileTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_E_EmployeeFileTypeID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    public virtual ICollection<E_EmployeeFiles> E_EmployeeFiles { get; set; } = new List<E_EmployeeFiles>();
}
