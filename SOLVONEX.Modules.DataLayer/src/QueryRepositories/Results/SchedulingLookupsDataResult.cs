/*
 * Container pairing the employees and the objects assigned to users; both lists stay null until
 * assigned.
 */
using System.Collections.Generic;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	public class SchedulingLookupsDataResult : ISchedulingLookupsDataResult
	{
		public IList<IAssignedEmployee> UserAssignedEmployees { get; set; }
		public IList<IAssignedObject> UserAssignedObjects { get; set; }

		public SchedulingLookupsDataResult () { }
	}
}
