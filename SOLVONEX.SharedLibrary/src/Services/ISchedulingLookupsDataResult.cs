/*
 * Handed to the GetSchedulingLookups callback: the user's assigned employees and objects.
 */
namespace SOLVONEX.SharedLibrary.Services;

public interface ISchedulingLookupsDataResult
{
    IList<IAssignedEmployee> UserAssignedEmployees { get; }

    IList<IAssignedObject> UserAssignedObjects { get; }
}
