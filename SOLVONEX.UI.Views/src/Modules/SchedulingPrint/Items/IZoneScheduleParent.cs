/*
 * Gives a zone schedule item the context it reads from its owner: the object and its ID, year,
 * month and month schedule, the federal state as both value and ID, the day list and all zone
 * schedules, data access, and a set of wage types.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

public interface IZoneScheduleParent
{
    List<ZoneScheduleItem> AllZoneSchedules { get; }
    FederalStates CurrentFederalState { get; }
    short CurrentFederalStateID { get; }
    S_MonthSchedules CurrentMonthSchedule { get; }
    IDataRepository DataRepository { get; }
    IDataService DataService { get; }
    List<DayItem> Days { get; }
    short Month { get; }
    ISchedulingMonthDataResult MonthScheduleResult { get; }
    C_Objects Object { get; }
    int ObjectID { get; }
    /// <summary>
    /// A HashSet, so each wage type appears at most once and membership checks take constant time.
    /// </summary>
    HashSet<WageType> SubstractWageTypesFromFlatCharge { get; }
    short Year { get; }
}
