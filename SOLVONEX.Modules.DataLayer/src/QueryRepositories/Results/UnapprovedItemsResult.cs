/*
 * Container for the day and zone schedules returned as unapproved items; both lists stay null
 * until assigned.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	public class UnapprovedItemsResult : IUnapprovedItemsResult
	{
		public IList<S_DaySchedules> S_DaySchedules { get; set; }
		public IList<S_ZoneSchedules> S_ZoneSchedules { get; set; }

		public UnapprovedItemsResult () { }
	}
}
