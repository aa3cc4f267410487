namespace SOLVONEX.Modules.DataModel;

/// <summary>Medien für Mitarbeiter</summary>
public partial class E_EmployeeFileContents
{
    /// <summary>
    /// Shares the key of E_EmployeeFiles and is never generated. It must be set to the file id.
    /// </summary>

    /// <summary>
    /// Kept in a separate table so file lists can be read without loading the bytes.
    /// </summary>
    public byte[]? FileContent { get; set; }
    /// <summary>Dokument für Mitarbeiter</summary>
}
