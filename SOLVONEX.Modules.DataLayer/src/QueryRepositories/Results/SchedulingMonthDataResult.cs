/*
 * Container that gathers one month's scheduling data: month, week-day, day and zone schedules,
 * together with day additions, zone bills and object craft types.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	public class SchedulingMonthDataResult : ISchedulingMonthDataResult
	{
		public IList<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; }
		/// <summary>
		/// A HashSet of ints rather than a list, so membership checks take constant time; like the
		/// lists, it is null until assigned.
		/// </summary>
		public HashSet<int> EmployeesWithObjectAsDefault { get; set; }
		public IList<S_DayAdditionDetails> S_DayAdditionDetails { get; set; }
		public IList<S_DaySchedules> S_DaySchedules { get; set; }
		public IList<S_MonthSchedules> S_MonthSchedules { get; set; }
		public IList<S_WeekDaySchedules> S_WeekDaySchedules { get; set; }
		public IList<S_ZoneScheduleBills> S_ZoneScheduleBills { get; set; }
		public IList<S_ZoneSchedules> S_ZoneSchedules { get; set; }

		public SchedulingMonthDataResult () { }
	}
}
