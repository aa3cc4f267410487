/*
 * One user-to-employee assignment, as listed in scheduling lookup results.
 */
namespace SOLVONEX.SharedLibrary.Services;

public interface IAssignedEmployee
{
    int U_UserID { get; }

    int E_EmployeeID { get; }
}
