/*
 * Supplies a calculator with its context: the object, year and month being reported, the month
 * schedule and lookups, active work zones, relevant employees and the selected one, plus data
 * access, logging and whether empty work zones print.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.ReportingV2.Items;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.UI.Views.Modules.ReportingV2.Views;

public interface IResultCalculatorParent
{
    List<S_ZoneSchedules> ActiveWorkZones { get; }
    S_MonthSchedules CurrentMonthSchedule { get; }
    IDataService DataService { get; }
    ILogger Logger { get; }
    ISchedulingLookupsDataResult LookupsResult { get; }
    short Month { get; }
    ISchedulingMonthDataResult MonthScheduleResult { get; }
    int ObjectID { get; }
    bool PrintEmptyWorkZones { get; }
    List<E_Employees> RelevantEmployees { get; }
    EmployeeItem SelectedEmployee { get; }
    short Year { get; }
}
