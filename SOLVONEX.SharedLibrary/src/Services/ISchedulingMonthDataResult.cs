/*
 * Bundles a month's scheduling rows, returned by the ISchedulingRepository month queries and
 * GetMassExportData.
 */
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Services;

public interface ISchedulingMonthDataResult
{
    IList<C_Objects_CraftTypes> C_Objects_CraftTypes { get; }

    /// <summary>
    /// A set of int keys rather than entities, so membership checks stay cheap.
    /// </summary>
    HashSet<int> EmployeesWithObjectAsDefault { get; }

    IList<S_DayAdditionDetails> S_DayAdditionDetails { get; }

    IList<S_DaySchedules> S_DaySchedules { get; }

    IList<S_MonthSchedules> S_MonthSchedules { get; }

    IList<S_WeekDaySchedules> S_WeekDaySchedules { get; }

    IList<S_ZoneScheduleBills> S_ZoneScheduleBills { get; }

    IList<S_ZoneSchedules> S_ZoneSchedules { get; }
}
