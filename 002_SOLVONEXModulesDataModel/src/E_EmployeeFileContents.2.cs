namespace SOLVONEX.Modules.DataModel;

/// <summary>Medien für Mitarbeiter</summary>
public partial class E_EmployeeFileContents
{
    /// <summary>
    /// Shares the key of E_EmployeeFiles and is never generated. It must be set to the file id.
    /// </summary>
    public int E_EmployeeFileId { get; set; }

    /// <summary>
    /// Kept in a separate table so file lists can be read without loading the bytes.
    /// </summary>
    public byte[]? FileContent { get; set; }
    /// <summary>Dokument für Mitarbeiter</summary>
    public virtual E_EmployeeFiles E_EmployeeFile { get; set; } = null!;
}
