using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
public partial class TY_E_FactorTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>Factor column</summary>
    public string FactorLabel { get; set; } = null!;

    /// <summary>vorgegebene Einstellung</summary>
    public string? DefaultFactor { get; set; }

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Eingabemuster für Faktor</summary>


}
