namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt ein arbeitende Mitarbeiter
/// Wird aus Performancegrüden benötigt.
/// </summary>
public interface IWorkingEmployee
{
    /// <summary>
    /// A slim record of who works at which object, used instead of full entities.
    /// </summary>
    public int C_CompanyID { get; }

    public int C_ObjectID { get; }

    public int E_EmployeeID { get; }
}
