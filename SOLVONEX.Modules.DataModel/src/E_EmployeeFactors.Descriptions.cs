using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
public partial class E_EmployeeFactors
{
    /// <summary>
    /// Factor values per employee and factor type.
    /// </summary>

    /// <summary>Factor column</summary>
    public short TY_E_FactorTypesID { get; set; }

    /// <summary>
    /// Stored as text. Parsing follows the TY_E_FactorInputTypes mask of the factor type.
    /// </summary>
    public string? Factor { get; set; }

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Relationship with no OnDelete, so EF's default for required relationships applies.
    /// </summary>

}
