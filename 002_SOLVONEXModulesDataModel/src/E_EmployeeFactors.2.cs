using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
public partial class E_EmployeeFactors
{
    /// <summary>
    /// Factor values per employee and factor type.
    /// </summary>
    public int E_EmployeeID { get; set; }

    /// <summary>Factor column</summary>
    public short TY_E_FactorTypesID { get; set; }

    /// <summary>
    /// Stored as text. Parsing follows the TY_E_FactorInputTypes mask of the factor type.
    /// </summary>
    public string? Factor { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Relationship with no OnDelete, so EF's default for required relationships applies.
    /// </summary>
    public virtual E_Employees E_Employee { get; set; } = null!;

    public virtual TY_E_FactorTypes TY_E_FactorType { get; set; } = null!;
}
