/*
 * Container for a month's employee scheduling zones; the list stays null until a caller assigns
 * it.
 */
using System.Collections.Generic;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	public class EmployeeSchedulingZonesMonthDataResult : IEmployeeSchedulingZonesMonthDataResult
	{
		public IList<EmployeeSchedulingZone> EmployeeSchedulingZones { get; set; }

		public EmployeeSchedulingZonesMonthDataResult () { }
	}
}
