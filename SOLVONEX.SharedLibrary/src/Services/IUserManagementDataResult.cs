/*
 * The relation rows that LoadUserRelations hands to its callback: employee, object and supervisor
 * relations.
 */
namespace SOLVONEX.SharedLibrary.Services;

using SOLVONEX.Modules.DataModel;

public interface IUserManagementDataResult
{
    IList<U_EmployeeRelations> U_EmployeeRelations { get; }

    IList<U_ObjectRelations> U_ObjectRelations { get; }

    IList<U_SupervisorRelations> U_SupervisorRelations { get; }
}
