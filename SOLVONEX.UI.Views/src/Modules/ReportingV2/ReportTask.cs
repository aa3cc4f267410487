/*
 * Loads one month's scheduling data for a single cost object on a background thread and turns it
 * into result view models. Run builds the task on the calling thread, then runs LoadData through
 * Task.Run and returns the same instance. LoadData fetches the month schedule, picks the active
 * work zones and the employees assigned to them, and then passes the task itself to
 * ResultCalculator.Calculate, which reads these properties through IResultCalculatorParent. A
 * loading dialog stays open for the whole load, and any exception is logged and swallowed, so
 * ResultViewModels may come back empty.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.ReportingV2.Items;
using SOLVONEX.UI.Views.Modules.ReportingV2.Views;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    public class ReportTask : IResultCalculatorParent
    {
        #region Constructor

        /// <summary>
        /// Copies the lookups, filter flag and selected employee from the parent once, so later
        /// changes on the parent do not reach a task that is already running.
        /// </summary>
        public ReportTask(ReportingViewV2VM parent, short year, short month, int cObjectID)
        {
            this.Parent = parent;
            this.LookupsResult = parent.SchedulingLookups;
            this.PrintEmptyWorkZones = parent.PrintEmptyWorkZones;
            this.SelectedEmployee = parent.SelectedEmployee;
            this.Year = year;
            this.Month = month;
            this.ObjectID = cObjectID;
            this.DataService = ServiceLocator.Current.GetInstance<IDataService>();
            this.Object = DataService.DataRepository.C_Objects[cObjectID];
            this.Logger = ServiceLocator.Current.GetInstance<ILogger>();
            this.LoadingDialogService = ServiceLocator.Current.GetInstance<ILoadingDialogService>();
            this.ResultViewModels = new List<ResultViewModel>();
        }
        #endregion

        #region Methods

        private void LoadData()
        {
            var loadingDialog = this.LoadingDialogService.ShowDialog($"Lade Daten für KST: {Object.CostUnit} - {Object.Name}");

            try
            {
                this.MonthScheduleResult = this.DataService.SchedulingRepository.GetSchedulingForMonthAndObjectSync(this.ObjectID, this.Month, this.Year, false);
                // When no schedule exists for the month and year, the block below is skipped, and
                // ActiveWorkZones and RelevantEmployees stay null.
                this.CurrentMonthSchedule = this.MonthScheduleResult.S_MonthSchedules.FirstOrDefault(x => x.Month == this.Month && x.Year == this.Year);

                if (this.CurrentMonthSchedule != null)
                {
                    // Zone numbers are padded with zeros so they sort as numbers: "7" becomes
                    // "00007" and sorts before "00012". Take keeps only the first WorkZoneCount
                    // zones, and the key-object and jumper filter runs after it, so it narrows
                    // those zones and never brings in later ones.
                    this.ActiveWorkZones = this.MonthScheduleResult.S_ZoneSchedules
                        .Where(x => x.S_MonthScheduleID == this.CurrentMonthSchedule.S_MonthScheduleID && this.DataService.DataRepository.C_WorkZones.ContainsKey(x.C_WorkZoneID))
                        .OrderBy(x => this.DataService.DataRepository.C_WorkZones[x.C_WorkZoneID].Number.PadLeft(5, '0'))
                        .Take(this.CurrentMonthSchedule.WorkZoneCount)
                        .Where(x =>
                        {
                            // With either flag set, a zone is kept only when it matches a flag
                            // that is on; a null IsKeyObject or IsJumper counts as false. With
                            // both flags on, matching either one is enough.
                            if (this.Parent.OnlyKeyObjects || this.Parent.OnlyJumpers)
                            {
                                if (this.Parent.OnlyKeyObjects && (x.IsKeyObject ?? false))
                                {
                                    return true;
                                }
                                else if (this.Parent.OnlyJumpers && (x.IsJumper ?? false))
                                {
                                    return true;
                                }
                                return false;
                            }

                            return true;
                        }).ToList();

                    // Takes the distinct employee IDs booked on the kept zones of this month
                    // schedule; rows with no employee are skipped.
                    var relevantEmployeesIDs = this.MonthScheduleResult.S_ZoneSchedules
                    .Where(x => x.E_EmployeeID.HasValue
                        && x.S_MonthScheduleID == this.CurrentMonthSchedule.S_MonthScheduleID
                        && ActiveWorkZones.Any(y => y.C_WorkZoneID == x.C_WorkZoneID))
                    .Select(x => x.E_EmployeeID.Value)
                    .Distinct()?
                    .ToList();

                    this.RelevantEmployees = this.DataService.DataRepository.E_Employees.Values
                        .Where(x => relevantEmployeesIDs.Contains(x.E_EmployeeID))
                        .OrderBy(x => x.EmployeeNumber)
                        .ToList();

                    // Calculate receives this task, so every property above has to be set before
                    // this call.
                    this.ResultViewModels.AddNewRange(ResultCalculator.Calculate(this));
                }
            }
            catch (Exception x)
            {
                Logger.LogError(x, $"[ReportTask] Error while loading/processing data");
            }
            finally
            {
                // Runs in finally, so the dialog closes on both success and failure.
                this.LoadingDialogService.HideDialog(loadingDialog.ID);
            }
        }

        public static Task<ReportTask> Run(ReportingViewV2VM parent, short year, short month, int cObject)
        {
            ReportTask task = new ReportTask(parent, year, month, cObject);
            // LoadData catches its own exceptions, so errors do not fault the returned task.
            return Task.Run(() =>
            {
                task.LoadData();
                return task;
            });
        }

        #endregion

        #region Properties

        public List<SOLVONEX.Modules.DataModel.S_ZoneSchedules> ActiveWorkZones { get; private set; }
        public S_MonthSchedules CurrentMonthSchedule { get; private set; }
        public IDataService DataService { get; private set; }
        public ILoadingDialogService LoadingDialogService { get; private set; }
        public ILogger Logger { get; private set; }
        public ISchedulingLookupsDataResult LookupsResult { get; private set; }
        public short Month { get; private set; }
        public ISchedulingMonthDataResult MonthScheduleResult { get; private set; }
        public C_Objects Object { get; private set; }
        public int ObjectID { get; private set; }
        public ReportingViewV2VM Parent { get; set; }
        public bool PrintEmptyWorkZones { get; private set; }
        public List<SOLVONEX.Modules.DataModel.E_Employees> RelevantEmployees { get; private set; }
        public List<ResultViewModel> ResultViewModels { get; private set; }
        public EmployeeItem SelectedEmployee { get; private set; }
        public short Year { get; private set; }

        #endregion

    }
}
