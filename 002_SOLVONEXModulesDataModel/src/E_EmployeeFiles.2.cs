using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Medien für Mitarbeiter</summary>
public partial class E_EmployeeFiles
{
    /// <summary>
    /// File key, shared one-to-one with E_EmployeeFileContents.
    /// </summary>
    public int E_EmployeeFileID { get; set; }

    public int E_EmployeeID { get; set; }

    public string Filename { get; set; } = null!;

    public string Description { get; set; } = null!;

    /// <summary>Dokumenttyp</summary>
    public short TY_E_EmployeeFileTypesID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual E_Employees E_Employee { get; set; } = null!;

    /// <summary>
    /// Null while the contents are not loaded or no contents row exists.
    /// </summary>
    public virtual E_EmployeeFileContents? E_EmployeeFileContents { get; set; }

    /// <summary>
    /// Deleting the file type fails while tracked files still reference it.
    /// </summary>
    public virtual TY_E_EmployeeFileTypes TY_E_EmployeeFileType { get; set; } = null!;
}
