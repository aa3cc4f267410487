using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Dokumenttypen für Mitarbeiter</summary>
public partial class TY_E_EmployeeFileTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>

    public string Name { get; set; } = null!;

    /// <summary>Eintrag wird verwendet</summary>

}
