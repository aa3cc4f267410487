using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Medien für Mitarbeiter</summary>
public partial class E_EmployeeFiles
{
    /// <summary>
    /// File key, shared one-to-one with E_EmployeeFileContents.
    /// </summary>



    public string Description { get; set; } = null!;

    /// <summary>Dokumenttyp</summary>
    public short TY_E_EmployeeFileTypesID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>


    /// <summary>
    /// Null while the contents are not loaded or no contents row exists.
    /// </summary>

    /// <summary>
    /// Deleting the file type fails while tracked files still reference it.
    /// </summary>
}
