/*
 * Day and zone schedules that GetUnapprovedItems hands to its callback.
 */
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Services;

public interface IUnapprovedItemsResult
{
    IList<S_DaySchedules> S_DaySchedules { get; }

    IList<S_ZoneSchedules> S_ZoneSchedules { get; }
}
