using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
public partial class TY_E_FactorTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_E_FactorTypeID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>Factor column</summary>
    public string FactorLabel { get; set; } = null!;

    /// <summary>vorgegebene Einstellung</summary>
    public string? DefaultFactor { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Eingabemuster für Faktor</summary>
    public short TY_E_FactorInputTypeID { get; set; }

    public virtual ICollection<E_EmployeeFactors> E_EmployeeFactors { get; set; } = new List<E_EmployeeFactors>();

    public virtual TY_E_FactorInputTypes TY_E_FactorInputType { get; set; } = null!;
}
