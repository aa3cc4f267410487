/*
 * Result of GetSchedulingZonesForMonthAndEmployeeSync: one employee's scheduling zones for a
 * month.
 */
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Services;

public interface IEmployeeSchedulingZonesMonthDataResult
{
    IList<EmployeeSchedulingZone> EmployeeSchedulingZones { get; }
}
