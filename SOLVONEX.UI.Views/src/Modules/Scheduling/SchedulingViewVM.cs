/*
 * Drives a monthly scheduling screen for one object at a time. The user picks an object through
 * ObjectSelectorVM and a month through MonthSelectorVM. ReloadMonthSchedule first saves pending
 * edits, then loads the month's data, creates a missing month schedule, and builds one
 * ZoneScheduleViewVM per active work zone up to WorkZoneCount. It may also restore an unsaved
 * snapshot. ReloadMonthScheduleFinish groups the zones into pages of three, and a debounce timer
 * fills VisibleSchedules for the current page. Every write goes through SaveChanges and
 * ContinueSaveChanges, which check the lock state, commit zone edits, write a recovery snapshot,
 * save asynchronously and then run a continuation. The AllowRefresh and IsReadyForUserInput flags
 * hold back refreshes and reloads while these multi-step callbacks are running.
 */
#region Using directives

using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.FeatureFlags;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Controls.Helper;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Lists.Views;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using SOLVONEX.Modules.DataModel;
using SharedLib = SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Prism.Mvvm;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using Prism.Ioc;
using System.Windows.Controls;
using System.Collections;

#endregion

namespace SOLVONEX.UI.Views.Modules.Scheduling
{
    /// <summary>
    /// Registered with singleton reuse through the dependency attribute. OnNavigatedTo and
    /// OnNavigatedFrom therefore only attach and detach handlers; they do not rebuild the loaded
    /// state.
    /// </summary>
    [SOLVONEX.SharedLibrary.DependencyInjection.RegisterDependency(null, SOLVONEX.SharedLibrary.DependencyInjection.DependencyReuse.Singleton, null)]
    public sealed class SchedulingViewVM : NavigationAwareViewModel
    {
        #region Fields

        /// <summary>
        /// Freigabedatum für Austrag und Überzahlung
        /// </summary>
        public static readonly DateTime NewTaxModeDay = new DateTime(2019, 11, 1);
        /// <summary>
        /// Upper bound checked in ChangeWorkZoneCount. The test is targetCount &gt;= 300, so the
        /// largest count that is accepted is 299.
        /// </summary>
        private const int _MAX_WORKZONES = 300;

        /// <summary>
        /// Default for ShowAllEmployees. Initialize replaces it with the
        /// SchedulingDefaultShowAllEmployees feature flag, but only when that flag is defined.
        /// </summary>
        private bool _defaultShowAllEmployees = true;
        /// <summary>
        /// Tracks whether the Employees view currently has no filter. RefreshEmployeeFilter uses it
        /// so it clears the filter only when leaving the restricted state.
        /// </summary>
        private bool _isAllEmployeeFilter;
        /// <summary>
        /// Backing field for PrintEmptyWorkZones. While true, PrintZoneSchedules also prints zones
        /// that have no assigned employee.
        /// </summary>
        private bool _printEmptyWorkZones = true;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The services are stored before Initialize runs, because Initialize reads StatusService,
        /// DataService and Settings right away.
        /// </summary>
        public SchedulingViewVM(
            ISettingsService settings, IDataService dataService, INavigationStatusService statusService, Microsoft.Extensions.Logging.ILogger logger, Prism.Events.IEventAggregator aggregator, IConfigService configService)
            : base(logger, aggregator)
        {
            Settings = settings;
            DataService = dataService;
            StatusService = statusService;
            ConfigService = configService;

            // In the designer Initialize is skipped, so commands, collections and lookups stay
            // null there.
            if (Controls.Helper.DesignTimeHelper.IsInRuntimeMode)
                Initialize();
        }

        /// <summary>
        /// The finalizer releases the mutex that ContinueSaveChanges uses to serialize saves.
        /// </summary>
        ~SchedulingViewVM()
        {
            if (_saveMutex != null)
            {
                _saveMutex.Dispose();
                _saveMutex = null!;
            }
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Debounce handler. OnCurrentPageChanged and ChangeWorkZoneCountContinue restart the 70 ms
        /// timer, and the handler stops the timer first, so a burst of page changes leads to one
        /// RefreshSchedules call.
        /// </summary>
        private void _workZoneChangedTimer_Tick(object? sender, EventArgs e)
        {
            _workZoneChangedTimer.Stop();
            // RefreshSchedules reads CurrentPage.InnerPages, so it is only called while a page is
            // selected.
            if (CurrentPage != null)
                RefreshSchedules();
        }

        /// <summary>
        /// A month change and a year change both run the same regenerate-and-reload sequence in
        /// HandleMonthOrYearChanged.
        /// </summary>
        private void MonthSelectorVM_MonthChanged(MonthItem newMonth)
        {
            HandleMonthOrYearChanged();
        }

        private void MonthSelectorVM_YearChanged(short newYear)
        {
            HandleMonthOrYearChanged();
        }

        /// <summary>
        /// Ignored until IsInitialized is set. SetInitialSelections sets that flag before it marks
        /// the stored object as selected. The new selection is applied in SaveChanges'
        /// continuation, so pending edits are saved while the old object and month schedule are
        /// still current.
        /// </summary>
        private void ObjectSelectorVM_ObjectChanged(ObjectItem cObject, CompanyItem company, FederalStateItem federalState)
        {
            if (IsInitialized)
                SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ObjectSelectorVM_ObjectChanged", () =>
                {
                    SelectedObject = cObject;
                    SelectedCompany = company;
                    // The federal state is taken from the object itself; the federalState argument
                    // of the event is not used.
                    CurrentFederalState = cObject.CurrentFederalState;

                    // Day items are updated for the new object before the month data is reloaded.
                    // Both commands are re-evaluated because their CanExecute depends on
                    // SelectedObject.
                    RefreshDayItemsForObject();
                    ReloadMonthSchedule();
                    ChangeWorkZoneCountCommand.RaiseCanExecuteChanged();
                    ExportDataCommand.RaiseCanExecuteChanged();
                });
        }

        #endregion Private Methods

        /// <summary>
        /// Copies the previous month's work zone count, zone settings and weekday schedules into
        /// the current month schedule. Zones are matched by C_WorkZoneID, and the result is saved
        /// and reloaded.
        /// </summary>
        private void ApplyLastMonth()
        {
            // AddMonths(-1) handles the year boundary. For example, month 1 of year Y gives month
            // 12 of year Y-1.
            DateTime lastMonth = new DateTime(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth!.Month, 1)
                .AddMonths(-1);
            // The dialog defaults to Yes. Because && short-circuits, the null checks are only
            // evaluated after the user confirms.
            if ((MessageBox.Show($"Möchten Sie die Daten aus {lastMonth:MMMM yyyy} wirklich übernehmen?",
                "Datenübernahme Vormonat", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes) &&
                (CurrentMonthSchedule != null) &&
                (MonthScheduleResult != null) &&
                (SelectedObject != null))
            {
                // Refresh is switched off and the zone view models are dropped before the
                // asynchronous load, so the timer cannot render zones that are about to be
                // replaced. The not-found branch, or the reload after saving, turns refresh back
                // on.
                AllowRefresh = false;
                ZoneSchedules.Clear();
                int cObject = SelectedObject.Child.C_ObjectID;
                short month = (short)lastMonth.Month;
                short year = (short)lastMonth.Year;

                DataService.SchedulingRepository.GetSchedulingForMonthAndObject(cObject, month, year, includeBilling: false, result =>
                {
                    // Looks for the previous month's schedule of this object in the result. Null
                    // means no plan exists for that month, and the else branch warns the user.
                    var lastMonthSchedule = result.S_MonthSchedules.FirstOrDefault(x => x.Month == month && x.Year == year && x.C_ObjectID == cObject);
                    if (lastMonthSchedule != null)
                    {
                        // The zone count is copied first. Source zones that have no counterpart in
                        // the current month's result are skipped in the loop below.
                        CurrentMonthSchedule!.WorkZoneCount = lastMonthSchedule.WorkZoneCount;
                        // Applying the previous month unlocks a locked month and records the
                        // unlock in the update audit fields.
                        if (CurrentMonthSchedule.IsLocked == true)
                        {
                            CurrentMonthSchedule.IsLocked = false;
                            CurrentMonthSchedule.H_LastUpdate = DateTime.Now;
                            CurrentMonthSchedule.H_LastUpdateTokenID = CurrentUserToken;
                        }
                        // Audit stamp that records when and by whom the previous month was
                        // applied.
                        CurrentMonthSchedule.PreviousMonthAppliedDate = DateTime.Now;
                        CurrentMonthSchedule.PreviousMonthAppliedTokenID = CurrentUserToken;

                        // The source zones are materialized into a list before the loop, which
                        // adds rows to the target collections.
                        foreach (var sourceZone in result.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == lastMonthSchedule.S_MonthScheduleID).ToList())
                        {
                            // The target is the zone schedule of the same work zone within the
                            // current month schedule. If none exists, this source zone is ignored.
                            var targetZone = MonthScheduleResult.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == sourceZone.C_WorkZoneID && x.S_MonthScheduleID == CurrentMonthSchedule.S_MonthScheduleID);
                            if (targetZone != null)
                            {
                                E_Employees? employee = null;
                                // The employee is passed only when the cached employee dictionary
                                // contains the ID; otherwise ApplyZoneSchedule receives null.
                                if (sourceZone.E_EmployeeID.HasValue && DataService.DataRepository.E_Employees.ContainsKey(sourceZone.E_EmployeeID.Value))
                                    employee = DataService.DataRepository.E_Employees[sourceZone.E_EmployeeID.Value];

                                // Zone-level fields are copied by the shared helper of
                                // MassMonthApplyViewVM, so this copy and the mass apply stay
                                // consistent.
                                MassMonthApplyViewVM.ApplyZoneSchedule(sourceZone, targetZone, employee);

                                foreach (var sourceWeek in result.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == sourceZone.S_ZoneScheduleID).ToList())
                                {
                                    // Weekday rows are matched by DayOfWeek. A missing row is
                                    // created, added to the EF context for saving, and added to
                                    // the in-memory result so later lookups find it.
                                    var targetWeek = MonthScheduleResult.S_WeekDaySchedules.FirstOrDefault(x => x.S_ZoneScheduleID == targetZone.S_ZoneScheduleID && x.@DayOfWeek == sourceWeek.@DayOfWeek);
                                    if (targetWeek == null)
                                    {
                                        targetWeek = new S_WeekDaySchedules()
                                        {
                                            S_ZoneSchedule = targetZone,
                                            @DayOfWeek = sourceWeek.@DayOfWeek,
                                            H_Created = DateTime.Now,
                                            H_CreatedTokenID = CurrentUserToken
                                        };
                                        DataService.Context.S_WeekDaySchedules.Add(targetWeek);
                                        MonthScheduleResult.S_WeekDaySchedules.Add(targetWeek);
                                    }
                                    // Every time field is overwritten, nulls included, so the
                                    // target weekday ends up equal to the source weekday.
                                    targetWeek.DayRate = sourceWeek.DayRate;
                                    targetWeek.HoursTotal = sourceWeek.HoursTotal;
                                    targetWeek.ManualAdvice = sourceWeek.ManualAdvice;
                                    targetWeek.WorkBreak = sourceWeek.WorkBreak;
                                    targetWeek.WorkBreakNight = sourceWeek.WorkBreakNight;
                                    targetWeek.WorkEnd = sourceWeek.WorkEnd;
                                    targetWeek.WorkStart = sourceWeek.WorkStart;
                                }
                            }
                        }
                        // After saving, ReloadMonthSchedule rebuilds the zone view models from the
                        // updated entities.
                        SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ApplyLastMonth()", ReloadMonthSchedule, "Speichere übernommene Daten");
                    }
                    else
                    {
                        // Nothing was changed, so refresh is turned back on here. ZoneSchedules
                        // stays empty until the next reload.
                        AllowRefresh = true;
                        MessageBox.Show("Die Daten aus dem letzten Monat konnten nicht gefunden werden. Existiert eine Planung?",
                                "Fehler", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                });
            }
        }

        /// <summary>
        /// Carries leave values over from the previous month. Leave entitlement and previous-year
        /// leave are copied, then the leave taken last month is deducted, first from previous-year
        /// leave and then from the current entitlement.
        /// </summary>
        private void ApplyLastMonthLeave()
        {
            DateTime lastMonth = new DateTime(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth!.Month, 1)
                .AddMonths(-1);
            if ((MessageBox.Show($"Möchten Sie die Urlaubsdaten aus {lastMonth:MMMM yyyy} wirklich übernehmen?",
                "Urlaubsübernahme Vormonat", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes) &&
                (CurrentMonthSchedule != null) &&
                (MonthScheduleResult != null) &&
                (SelectedObject != null))
            {
                AllowRefresh = false;
                ZoneSchedules.Clear();
                int cObject = SelectedObject.Child.C_ObjectID;
                short month = (short)lastMonth.Month;
                short year = (short)lastMonth.Year;

                DataService.SchedulingRepository.GetSchedulingForMonthAndObject(cObject, month, year, includeBilling: false, result =>
                {
                    var lastMonthSchedule = result.S_MonthSchedules.FirstOrDefault(x => x.Month == month && x.Year == year && x.C_ObjectID == cObject);
                    if (lastMonthSchedule != null)
                    {
                        // Only the audit stamp is set. Unlike ApplyLastMonth, the lock state and
                        // the zone count are left unchanged.
                        CurrentMonthSchedule!.PreviousMonthLeaveAppliedDate = DateTime.Now;
                        CurrentMonthSchedule.PreviousMonthLeaveAppliedTokenID = CurrentUserToken;
                        foreach (var sourceZone in result.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == lastMonthSchedule.S_MonthScheduleID).ToList())
                        {
                            var targetZone = MonthScheduleResult.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == sourceZone.C_WorkZoneID && x.S_MonthScheduleID == CurrentMonthSchedule.S_MonthScheduleID);
                            if (targetZone != null)
                            {
                                // Both balances are copied from the source first, so the
                                // deductions below reduce the carried-over values rather than the
                                // target's old ones.
                                targetZone.LeaveEntitlement = sourceZone.LeaveEntitlement;
                                targetZone.LeavePreviousYear = sourceZone.LeavePreviousYear;

                                // Example: previous-year leave 3, entitlement 20, leave taken 5.
                                // Previous-year leave becomes max(0, 3−5) = 0 with 2 days left
                                // over. The entitlement becomes 20−2 = 18 and nothing is left
                                // over, so LeaveTaken is not written.
                                if (sourceZone.LeaveTaken.HasValue)
                                {
                                    double remainingLeave = sourceZone.LeaveTaken.Value;
                                    
                                    // Get previous year leave
                                    if (targetZone.LeavePreviousYear.HasValue)
                                    {
                                        // Only a positive previous-year balance absorbs leave. A
                                        // zero or negative value leaves remainingLeave unchanged
                                        // for the next step.
                                        if (targetZone.LeavePreviousYear!.Value > 0)
                                        {
                                            var leavePrev = targetZone.LeavePreviousYear.Value - remainingLeave;
                                            targetZone.LeavePreviousYear = Math.Max(0, leavePrev);
                                            
                                            // A negative difference is the part that previous-year
                                            // leave could not cover, and it is carried to the
                                            // current-year step.
                                            remainingLeave = leavePrev < 0 ? Math.Abs(leavePrev) : 0;

                                        }
                                    }

                                    // Get leave of this year
                                    if (remainingLeave > 0)
                                    {
                                        if (targetZone.LeaveEntitlement.HasValue)
                                        {
                                            if (targetZone.LeaveEntitlement.Value > 0)
                                            {
                                                var leaveOfCurrentYear = targetZone.LeaveEntitlement.Value - remainingLeave;
                                                targetZone.LeaveEntitlement = Math.Max(0, leaveOfCurrentYear);
                                                
                                                // Whatever remains after both balances are used up
                                                // is written to the target's LeaveTaken. Otherwise
                                                // the target keeps its existing LeaveTaken value.
                                                remainingLeave = leaveOfCurrentYear < 0 ? Math.Abs(leaveOfCurrentYear) : 0;
                                            }
                                        }
                                    }

                                    // Transfer unused leave to leaveTaken value (if this case should happen accidentally -> should not but for backup)
                                    if (remainingLeave > 0)
                                        targetZone.LeaveTaken = remainingLeave;
                                }
                            }
                        }
                        
                        // As in ApplyLastMonth, the changes are saved and the month is then
                        // reloaded so the view models reflect them.
                        SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ApplyLastMonthLeave()", ReloadMonthSchedule, "Speichere übernommene Daten");
                    }
                    else
                    {
                        AllowRefresh = true;
                        MessageBox.Show("Die Daten aus dem letzten Monat konnten nicht gefunden werden. Existiert eine Planung?",
                                "Fehler", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                });
            }
        }

        /// <summary>
        /// Offers to restore unsaved changes from a snapshot file that is still present for this
        /// user and month schedule. Yes writes the values into the zone view models that were just
        /// built. No discards the file. Cancel keeps the file for later. Returns true when the
        /// snapshot's work zone count differs; ReloadMonthSchedule then defers a
        /// ChangeWorkZoneCount.
        /// </summary>
        private bool ApplySnapshot(Snapshot currentSnapshot)
        {
            // A missing file means there is nothing to restore and nothing to reload.
            if (!File.Exists(currentSnapshot.FileName))
                return false;

            bool toBeReloaded = false; // ==> Zone count change

            var result = MessageBox.Show($"Es liegen ungespeicherter Änderungen vom {currentSnapshot.Timestamp} vor. " +
                "Sie haben folgende Möglichkeiten\n\n1. Änderungen wiederherstellen ('Ja' klicken)\n2. Änderungen verwerfen ('Nein' klicken)\n" +
                "3. Später nochmal fragen ('Abbrechen' klicken)", "Wiederherstellung ungespeicherter Änderungen",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    try
                    {
                        // An empty MonthData skips the zone count check, and the zone data below
                        // is still applied.
                        if (currentSnapshot.MonthSchedule.MonthData.Any())
                        {
                            // Stored numbers are unboxed as long and then narrowed, because an
                            // unboxing cast has to match the boxed type exactly.
                            var newWorkZoneCount = (int)(long)currentSnapshot.MonthSchedule.MonthData["WorkZoneCount"];
                            if (CurrentMonthSchedule!.WorkZoneCount != newWorkZoneCount)
                            {
                                // Only the property is set here. The actual zone count change runs
                                // later, when ReloadMonthScheduleFinish sees the returned flag.
                                WorkZoneCount = newWorkZoneCount;
                                toBeReloaded = true; // We need reloading -> otherwise just set zone count (but will be reloaded anyway)
                            }
                        }

                        foreach (var zone in currentSnapshot.ZoneSchedules.Values)
                        {
                            //We have to search for for a "double snapshot run" -> submittet first in create snapshot but in one of the previous was not submittet yet
                            long zoneScheduleID = zone.ZoneScheduleID;
                            // Snapshot zones are matched by S_ZoneScheduleID. Zones without a
                            // loaded view model are skipped silently.
                            var activeZone = ZoneSchedules.FirstOrDefault(x => x.ZoneSchedule.S_ZoneScheduleID == zoneScheduleID);
                            if (activeZone != null)
                            {
                                var sh = activeZone.ZoneScheduleSettings;
                                if (zone.ZoneData.Any())
                                {
                                    // Each snapshot value replaces the current setting, nulls
                                    // included. Fields backed by lookups are resolved to the
                                    // matching item of the lookup collection, which is null when
                                    // no item matches.
                                    sh.SelectedEmployee = FindEmployee((int?)(long?)zone.ZoneData["E_EmployeeID"]);
                                    sh.SelectedEmployeeNumber = FindEmployeeNumber((int?)(long?)zone.ZoneData["E_EmployeeID"]);
                                    sh.LeaveEntitlement = (double?)zone.ZoneData["LeaveEntitlement"];
                                    sh.LeavePreviousYear = (double?)zone.ZoneData["LeavePreviousYear"];
                                    sh.LeaveTaken = (double?)zone.ZoneData["LeaveTaken"];
                                    sh.SelectedEmployeeTaxType = EmployeeTaxTypes.FirstOrDefault(x => x.TY_S_EmployeeTaxTypeID == (long?)zone.ZoneData["TY_S_EmployeeTaxTypeID"]);
                                    sh.HoursTarget = (double?)zone.ZoneData["HoursTarget"];
                                    sh.HourlyRate = (double?)zone.ZoneData["HourlyRate"];
                                    sh.LimitationDate = (DateTime?)zone.ZoneData["LimitationDate"];
                                    sh.DischargeDate = (DateTime?)zone.ZoneData["DischargeDate"];
                                    sh.SelectedActualBilling = ActualBillings.FirstOrDefault(x => x.IsActualBilling == (bool?)zone.ZoneData["IsActualBilling"]); ;
                                    // Convert.ToInt32 of a null boxed value returns 0, so a
                                    // missing deviant cost unit is restored as 0 and not as null.
                                    sh.DeviantCostUnit = Convert.ToInt32((long?)zone.ZoneData["DeviantCostUnit"]);
                                    sh.SelectedWeekCycle = WeekCycles.FirstOrDefault(x => x.TY_S_WeekCycleID == (long?)zone.ZoneData["TY_S_WeekCycleID"]);
                                    sh.SelectedEvenOddItem = EvenOddItems.FirstOrDefault(x => x.IsEven == (bool?)zone.ZoneData["IsCycleEven"]);
                                    sh.Surveillance = (string?)zone.ZoneData["Surveillance"];
                                    sh.SelectedKeyObjectItem = KeyObjectItems.FirstOrDefault(x => x.IsKeyObject == (bool?)zone.ZoneData["IsKeyObject"]);
                                    sh.Information = (string?)zone.ZoneData["Information"];
                                    sh.Notes = (string?)zone.ZoneData["Notes"];
                                    sh.NotesDevisionManager = (string?)zone.ZoneData["NotesDevisionManager"];
                                }
                                foreach (var week in zone.WeekSchedules.Values)
                                {
                                    var weekData = week.WeekData;
                                    // Weekday values are written back as display strings through
                                    // the day controllers. Times are formatted as HH:mm and breaks
                                    // as number strings.
                                    var dayController = activeZone.ZoneScheduleSettings.DayControllers[(DayOfWeek)week.@DayOfWeek];
                                    TimeSpan? workStart = null;
                                    // A stored time that does not parse as a TimeSpan becomes null
                                    // instead of failing the restore.
                                    if (TimeSpan.TryParse((string?)weekData["WorkStart"], out var workStartValue))
                                        workStart = workStartValue;
                                    TimeSpan? workEnd = null;
                                    if (TimeSpan.TryParse((string?)weekData["WorkEnd"], out var workEndValue))
                                        workEnd = workEndValue;

                                    dayController.ManualAdvice = PrimitiveConversions.GetStringFromDouble((double?)weekData["ManualAdvice"]);
                                    dayController.WorkStart = PrimitiveConversions.GetStringFrom24HTimeSpan(workStart, "HH:mm");
                                    dayController.WorkEnd = PrimitiveConversions.GetStringFrom24HTimeSpan(workEnd, "HH:mm");
                                    dayController.WorkBreak = PrimitiveConversions.GetStringFromDouble((double?)weekData["WorkBreak"]);
                                    dayController.WorkBreakNight = PrimitiveConversions.GetStringFromDouble((double?)weekData["WorkBreakNight"]);
                                }
                                foreach (var day in zone.DaySchedules.Values)
                                {
                                    var dayData = day.DayData;
                                    // Day rows are matched by day of month. If a snapshot day has
                                    // no row in this month, the null dereference falls into the
                                    // catch below and the rest of the restore is abandoned.
                                    var dayRowItem = sh.DayRows.FirstOrDefault(x => x.Day.Day.Day == day.Day);
                                    dayRowItem!.SelectedHoursRealItem = HoursRealItems.FirstOrDefault(x => x.Child.TY_S_HoursRealDeviationID == (long?)dayData["TY_S_HoursRealDeviationID"]);
                                    dayRowItem!.HoursReason = (string?)dayData["HoursReason"];
                                    dayRowItem!.SubstituteAdditionDisplay = PrimitiveConversions.GetStringFromDouble((double?)dayData["SubstituteAddition"]);
                                    dayRowItem!.SubstituteReason = (string?)dayData["SubstituteReason"];
                                }
                            }
                        }
                        // The restored values are in the view models only. They are persisted by a
                        // later save, which the message asks the user to do.
                        MessageBox.Show("Die Daten wurden erfolgereich übernommen! Bitte kontrollieren Sie die Daten und vergessen Sie nicht diese zu Speichern!",
                            "Übernahme erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        // On failure, values assigned before the exception stay in the view
                        // models. The snapshot content is logged at debug level, and the file is
                        // still deleted after the switch.
                        Logger.LogError(ex, $"[SchedulingViewVM] Error applying snapshot '{currentSnapshot.FileName}'");
                        Logger.LogDebug($"[Unsaved Snapshot]{currentSnapshot.Serialize()}");
                        MessageBox.Show($"Die Daten konnten leider nicht wiederhergestellt werden, da ein Fehler bei der Übernahme aufgetreten ist.",
                            "Fehler bei der Übernahme", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case MessageBoxResult.No:
                    break;
                // Cancel returns before DeleteSnapshot, so the same snapshot is offered again the
                // next time this month schedule is opened. toBeReloaded is still false here.
                case MessageBoxResult.Cancel:
                    return toBeReloaded;
            }
            // Reached after Yes, whether it succeeded or failed, and after No, so the snapshot is
            // offered only once.
            currentSnapshot.DeleteSnapshot();

            return toBeReloaded;
        }

        /// <summary>
        /// Approves every pending day row and every zone that had day approvals or pending
        /// settings, all stamped with one timestamp and one user token. The month schedule approval
        /// fields and the save happen only if at least one zone was approved.
        /// </summary>
        private void Approve()
        {
            bool hasChanges = false;
            var agreementDate = DateTime.Now;
            var userToken = CurrentUserToken;
            foreach (var z in ZoneSchedules)
            {
                bool hasDayApprovals = false;
                foreach (var day in z.DayRows)
                {
                    if (day.HasToBeApproved)
                    {
                        day.Approve(agreementDate, userToken);
                        hasDayApprovals = true;
                    }
                }
                // A zone is approved when any of its days was approved, even if its settings
                // needed no approval.
                if (hasDayApprovals ||
                    z.ZoneScheduleSettings.HasToBeApproved)
                {
                    z.Approve(agreementDate, userToken);
                    hasChanges = true;
                }
            }
            // hasChanges is only set inside the zone branch, so approving nothing issues no save.
            if (hasChanges)
            {
                CurrentMonthSchedule!.H_ApprovalTokenID = userToken;
                CurrentMonthSchedule.H_ApprovalDate = agreementDate;
                SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.Approve()", message: "Freigabe der Stundenliste");
            }
        }

        /// <summary>
        /// Approves, in all zones, the pending days whose DayItem is among the rows selected in
        /// source. Nothing is saved here, and the month schedule approval fields are not set.
        /// </summary>
        public void ApproveAllSelectedAllZones(ZoneScheduleViewVM source)
        {
            if (CanApprove())
            {
                // The DayItem objects of the selected rows, compared later with Contains against
                // each zone's day rows.
                var selectedDays = source.DayRows.Where(x => x.IsSelected).Select(x => x.Day).ToList();

                var agreementDate = DateTime.Now;
                var userToken = CurrentUserToken;
                foreach (var z in ZoneSchedules)
                {
                    foreach (var day in z.DayRows.Where(x => x.HasToBeApproved && selectedDays.Contains(x.Day)))
                    {
                        day.Approve(agreementDate, userToken);
                    }
                }
            }
        }

        private bool CanApplyLastMonth()
        {
            return SelectedObject != null && StatusService.HasUserAdministrativeAccess && StatusService.HasUserWriteAccess;
        }

        private bool CanApplyLastMonthLeave()
        {
            return SelectedObject != null && StatusService.HasUserAdministrativeAccess && StatusService.HasUserWriteAccess;
        }

        public bool CanApprove()
        {
            return StatusService.HasUserAdministrativeAccess && StatusService.HasUserWriteAccess;
        }

        /// <summary>
        /// Unlike the other edit commands, this one needs no administrative access.
        /// ChangeWorkZoneCount itself limits non-administrators to increases.
        /// </summary>
        private bool CanChangeWorkZoneCount()
        {
            return SelectedObject != null && MonthScheduleResult != null && !IsLocked && StatusService.HasUserWriteAccess;
        }

        private bool CanLock()
        {
            return CurrentMonthSchedule != null && StatusService.HasUserAdministrativeAccess && StatusService.HasUserWriteAccess;
        }

        private bool CanPrint()
        {
            return SelectedObject != null && StatusService.HasUserAdministrativeAccess;
        }

        /// <summary>
        /// Always true. CanExport and the save command rely on it, and ContinueSaveChanges performs
        /// the real access check.
        /// </summary>
        private bool CanSave()
        {
            return true;
        }

        private bool CanUndo()
        {
            return true;
        }

        /// <summary>
        /// Applies WorkZoneCount to the current month. It validates the range, removes view models
        /// from the end of the zone order when shrinking, and creates C_WorkZones records when more
        /// active zones are needed. It then saves, resets reused zone schedules, adds view models,
        /// saves again and finishes in ChangeWorkZoneCountContinue.
        /// </summary>
        private void ChangeWorkZoneCount()
        {
			var targetCount = WorkZoneCount;
            var refreshPages = false;
			// Rejected input is reverted to the count stored in the month schedule.
			if (targetCount < 0)
			{
				MessageBox.Show("Eine negative Anzahl ist nicht zulässig!");
				WorkZoneCount = CurrentMonthSchedule!.WorkZoneCount;
				return;
			}
			// With a limit of 300, an input of 300 is rejected and 299 is accepted.
			if (targetCount >= _MAX_WORKZONES)
			{
				MessageBox.Show("Die maximale Anzahl an Revieren beträgt: " + _MAX_WORKZONES);
				WorkZoneCount = CurrentMonthSchedule!.WorkZoneCount;
				return;
			}

			AllowRefresh = false;
			// Zones are ordered by their number left-padded to five characters, so "10" sorts
			// after "9" ("00009" < "00010").
			var workzones = ZoneSchedules.Select(x => x.Child).Where(x => x.IsActive)
				.OrderBy(x => x.Number.PadLeft(5, '0')).ToList();

			var currentCount = workzones.Count;
			// Non-administrators may only increase the count; a decrease is refused before any
			// data is changed.
			if (!StatusService.HasUserAdministrativeAccess && targetCount < currentCount)
			{
				MessageBox.Show("Als Bereichsleiter dürfen Sie die Revierzahl nur erhöhen und nicht verringern!");
				AllowRefresh = true;
				return;
			}

			// An unchanged count does nothing apart from turning refresh back on.
			if (currentCount == targetCount)
			{
				AllowRefresh = true;
				return;
			}

            var cObject = SelectedObject!.Child;
			// The object's work zones are reloaded first, so the counts and the highest number
			// below reflect the database.
			DataService.ExecuteAsyncOperation(ds => ds.DataRepository.RefreshWorkZones(cObject.C_ObjectID), result0 =>
			{
				var added = new List<C_WorkZones>();

				// Counted from the refreshed cache, not from the visible view models. It can
				// exceed currentCount when the object has more active zones than the month shows.
				var currentActiveWorkzones = DataService.DataRepository.C_WorkZones.Values.Count(x => x.IsActive && x.C_ObjectID == cObject.C_ObjectID);

				// The new count is written to the month schedule before any zone changes, so the
				// save below persists it.
				CurrentMonthSchedule!.WorkZoneCount = targetCount;

				// Shrinking only removes view models from the end of the numeric order. The
				// C_WorkZones records stay active, and later loads take just the first targetCount
				// of them. Example: 5 shown, target 3, so zones 5 and 4 are removed.
				while (currentCount > targetCount)
				{
					var toBeDisabled = workzones.LastOrDefault();
					if (toBeDisabled != null)
					{
						workzones.Remove(toBeDisabled);
						var active = ZoneSchedules.FirstOrDefault(x => x.Child == toBeDisabled);
						if (active != null)
						{
							ZoneSchedules.Remove(active);
							refreshPages = true;
						}
					}
					currentCount--;
				}
				var currentMaxCount = 1;
				// Highest numeric part among the active zones. GetNumberPart keeps only digits, so
				// "R12a" counts as 12.
				if (currentActiveWorkzones > 0)
					currentMaxCount = DataService.DataRepository.C_WorkZones.Values.Where(x => x.IsActive && x.C_ObjectID == cObject.C_ObjectID)
				                        .Select(x => GetNumberPart(x.Number)).Max();

				// Records are created only while the object's active zone count is below the
				// target. Example: 4 active zones, highest number 4, target 6, so zones "5" and
				// "6" are added. If 6 were already active, existing zones would be used instead.
				while (currentActiveWorkzones < targetCount)
				{
					var number = ++currentMaxCount;
					var numberS = number.ToString(CultureInfo.InvariantCulture);
					var newWorkZone = new C_WorkZones()
					{
						C_ObjectID = cObject.C_ObjectID,
						H_Created = DateTime.Now,
						H_CreatedTokenID = CurrentUserToken,
						IsActive = true,
						Number = numberS
					};
					added.Add(newWorkZone);
					DataService.DataRepository.Context.C_WorkZones.Add(newWorkZone);
					currentActiveWorkzones++;
				}
				// On success the new zones, which now carry their database IDs, are added to the
				// cache keyed by C_WorkZoneID. If the save fails, ChangeWorkZoneCountContinue runs
				// without an argument: pages are not rebuilt, but refresh is turned back on.
				DataService.DataRepository.SaveChanges(result1 =>
				{
					if (result1)
					{
						foreach (var newWZ in added)
							DataService.DataRepository.C_WorkZones.Add(newWZ.C_WorkZoneID, newWZ);

                        // Set new workzones
						var currentWorkZones = DataService.DataRepository.C_WorkZones.Values
							.Where(x => x.IsActive && x.C_ObjectID == cObject.C_ObjectID)
							.OrderBy(x => x.Number.PadLeft(5, '0')).Take(targetCount).ToList();
						// Substitute items are rebuilt for the zones now in range, before their
						// view models are created.
						RefreshSubstituteZoneItems(currentWorkZones);

						foreach (var activeZone in currentWorkZones)
						{
							// Only zones that are not shown yet get a new view model; zones
							// already on screen keep theirs.
							var existingZone = ZoneSchedules.FirstOrDefault(x => x.Child.C_WorkZoneID == activeZone.C_WorkZoneID);
							if (existingZone == null)
							{
                                // If the current month already has a zone schedule row for this
                                // work zone, its employee, leave, pay calculation, sum correction,
                                // day and weekday values are cleared. The zone then starts empty
                                // when it is shown again.
                                var zone = MonthScheduleResult!.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == activeZone.C_WorkZoneID && x.S_MonthScheduleID == CurrentMonthSchedule.S_MonthScheduleID);
                                if (zone != null)
                                {
                                    zone.DeviantCostUnit = null;
                                    zone.DischargeDate = null;
                                    zone.E_EmployeeID = null;
                                    zone.H_ApprovalDate = null;
                                    zone.H_ApprovalTokenID = null;
                                    zone.H_LastUpdate = null;
                                    zone.H_LastUpdateTokenID = null;
                                    zone.HourlyRate = null;
                                    zone.HoursTarget = null;
                                    zone.Information = null;
                                    zone.IsActualBilling = null;
                                    zone.IsCycleEven = null;
                                    zone.IsKeyObject = null;
                                    zone.LeaveEntitlement = null;
                                    zone.LeavePreviousYear = null;
                                    zone.LeaveTaken = null;
                                    zone.LimitationDate = null;
                                    zone.Notes = null;
                                    zone.NotesDevisionManager = null;
                                    zone.Surveillance = null;
                                    zone.TY_S_EmployeeTaxTypeID = null;
                                    zone.TY_S_WeekCycleID = null;
                                    zone.IsJumper = false;
                                    // Lohn Fields 
                                    zone.CalcDailyRate = null;
                                    zone.CalcFlatCharge = null;
                                    zone.CalcHours = null;
                                    zone.CalcNightAddition = null;
                                    zone.CalcNightAdditionWithTax = null;
                                    zone.CalcSundayAddition = null;
                                    zone.CalcAdditionDay = null;
                                    zone.CalcAdditionNight = null;
                                    zone.CalcAdditionNightWithTax = null;
                                    zone.CalcAdditionSunday = null;
                                    zone.CalcLeave = null;
                                    zone.CalcLeaveAdditional = null;
                                    zone.CalcLeaveCompensation = null;
                                    zone.CalcLeavePreviousYear = null;
                                    zone.CalcDiseased = null;
                                    zone.CalcHoliday = null;
                                    zone.CalcWorkProhibition = null;
                                    zone.CalcHolidayProductive = null;
                                    zone.CalcUpdated = null;
                                    // The sum corrections are removed from the zone's collection,
                                    // together with the field resets above.
                                    zone.S_ZoneScheduleSumCorrections.Clear();
                                    foreach (var day in zone.S_DaySchedules)
                                    {
                                        day.H_ApprovalDate = null;
                                        day.H_ApprovalTokenID = null;
                                        day.H_LastUpdate = null;
                                        day.H_LastUpdateTokenID = null;
                                        day.HoursPercentageDisplay = null;
                                        day.HoursReason = null;
                                        day.HoursTarget = null;
                                        day.HoursTargetDisplay = null;
                                        day.SubstituteAddition = null;
                                        day.SubstituteReason = null;
                                        day.TY_S_HoursRealDeviationID = null;
                                    }
                                    foreach (var week in zone.S_WeekDaySchedules)
                                    {
                                        week.DayRate = null;
                                        week.H_ApprovalDate = null;
                                        week.H_ApprovalTokenID = null;
                                        week.H_LastUpdate = null;
                                        week.H_LastUpdateTokenID = null;
                                        week.HoursTotal = null;
                                        week.ManualAdvice = null;
                                        week.WorkBreak = null;
                                        week.WorkBreakNight = null;
                                        week.WorkEnd = null;
                                        week.WorkStart = null;
                                    }	
                                }
								// The view model is created after the reset, so it starts from the
								// cleared entity values.
								ZoneSchedules.Add(new ZoneScheduleViewVM(this, activeZone));
								refreshPages = true;
							}

						}
						// The month schedule gets an update stamp, and the save below persists it
						// together with the reset rows.
						CurrentMonthSchedule.H_LastUpdate = DateTime.Now;
						CurrentMonthSchedule.H_LastUpdateTokenID = CurrentUserToken;
						var activeMonth = new DateTime(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth!.Month, 1);
						// After this save, ChangeWorkZoneCountContinue rebuilds the pages if zones
						// were added or removed.
						SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ChangeWorkZoneCount(Schedules)", () => ChangeWorkZoneCountContinue(refreshPages),
							$"Anlegen der Daten von Objekt '{SelectedObject.DisplayName}' für {activeMonth:MMMM yyyy}");
					}
					else
						ChangeWorkZoneCountContinue();
				}, "Aktualisierung der Reviere...", "SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ChangeWorkZoneCount(WorkZones)");
			}, true, "Bestehende Reviere laden...", "SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ChangeWorkZoneCount(RefreshZones)");
        }

        /// <summary>
        /// A null argument leaves the pages as they are. Any other value jumps to the first page,
        /// and true also rebuilds the pages first. In every case refresh is turned back on and the
        /// debounce timer is restarted so the visible zones are redrawn.
        /// </summary>
        private void ChangeWorkZoneCountContinue(bool? refreshPages = null)
        {
            if (refreshPages != null)
            {
                if (refreshPages.Value)
                    RefreshWorkZonePages();
                FirstPage();
            }
            AllowRefresh = true;
            // When this code is executed without returning from a SaveAsync call the logic between Reloading and saving is weakened
            _workZoneChangedTimer.Start();
        }

        /// <summary>
        /// Collects every added, modified or deleted tracked entity and writes them to a snapshot
        /// file tied to the user, month schedule, object and month. Returns null when nothing
        /// changed, when writing throws, or when the file was not stored.
        /// </summary>
        private Snapshot? CreateSnapshot()
        {
            // DetectChanges is called explicitly so that property edits on tracked entities show
            // up as Modified before the states are read.
            DataService.Context.ChangeTracker.DetectChanges();
            var changedEntities = DataService.Context.ChangeTracker.Entries()
                .Where(x => x.State == EntityState.Modified || x.State == EntityState.Added || x.State == EntityState.Deleted).ToList();

            if (changedEntities.Count == 0)
                return null;

            var newSnapshot = new Snapshot(CurrentUserToken, CurrentMonthSchedule!.S_MonthScheduleID,
                SelectedObject!.Child.C_ObjectID, MonthSelectorVM!.SelectedMonth!.Month, MonthSelectorVM.SelectedYear);
            try
            {
                newSnapshot.ApplyUnsavedChanges(changedEntities);
                newSnapshot.WriteSnapshot();
                // The snapshot is returned only if it was actually written, so ContinueSaveChanges
                // deletes only files that exist.
                return newSnapshot.IsStored ? newSnapshot : null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"[SchedulingViewVM] Could not create/save snapshot '{newSnapshot.FileName}'");
            }
            return null;
        }

        /// <summary>
        /// EmployeeLookup is filled once in Initialize from the employee cache. A null ID or an
        /// unknown ID returns null.
        /// </summary>
        public EmployeeItem? FindEmployee(int? employeeId)
        {
            if (employeeId == null ||
                !EmployeeLookup.ContainsKey(employeeId.Value))
                return null;

            return EmployeeLookup[employeeId.Value].Item1;
        }

        public EmployeeNumberItem? FindEmployeeNumber(int? employeeId)
        {
            if (employeeId == null ||
                !EmployeeLookup.ContainsKey(employeeId.Value))
                return null;

            return EmployeeLookup[employeeId.Value].Item2;
        }

        /// <summary>
        /// FirstPage and LastPage assign only when the target page differs, because every
        /// assignment to CurrentPage triggers a save and a refresh.
        /// </summary>
        private void FirstPage()
        {
            var newPage = WorkZonePages.FirstOrDefault();
            var lastPage = CurrentPage;
            if (newPage != null && lastPage != newPage)
                CurrentPage = newPage;
        }

        /// <summary>
        /// Creates one DayItem per calendar day of the selected month. isEvenWeek starts false and
        /// flips on every Monday, so the days before the first Monday get false. Example: a month
        /// starting on a Wednesday has days 1 to 5 false, and Monday the 6th begins a true week.
        /// </summary>
        private void GenerateDays()
        {
            var mSelectedMonth = MonthSelectorVM.SelectedMonth;
            var mSelectedYear = MonthSelectorVM.SelectedYear;
            if ((mSelectedMonth != null) && (mSelectedYear != 0))
            {
                //Neue Tage generieren
                this.Days.Clear();
                DateTime cDate = new DateTime(mSelectedYear, mSelectedMonth.Month, 1);

                // The week flag counts Mondays from the start of the month; it is not derived from
                // calendar week numbers.
                bool isEvenWeek = false;
                while (cDate.Month == mSelectedMonth.Month)
                {
                    if (cDate.DayOfWeek == DayOfWeek.Monday)
                        isEvenWeek = !isEvenWeek;
                    this.Days.Add(new DayItem(cDate, isEvenWeek, this));
                    cDate = cDate.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Joins every numeric character and parses the result, so "A1-2" gives 12. A null or
        /// digit-free number gives 0.
        /// </summary>
        private int GetNumberPart(string workzoneNumber)
        {
            var number = string.Empty;
            if (workzoneNumber != null)
                number = workzoneNumber.Where(char.IsNumber).Aggregate(number, (current, c) => current + c);
            return !string.IsNullOrWhiteSpace(number) ? int.Parse(number) : 0;
        }

        /// <summary>
        /// Order matters: days must exist before they are refreshed for the object, and both steps
        /// come before the reload rebuilds the zones.
        /// </summary>
        private void HandleMonthOrYearChanged()
        {
            GenerateDays();
            RefreshDayItemsForObject();
            ReloadMonthSchedule();
            // The flat charge limit is looked up per year and month. It is raised separately
            // because the property has no change notification of its own.
            FlatChargeLimit = DataService.DataRepository.GetFlatChargeLimit(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth!.Month);
            RaisePropertyChanged(nameof(FlatChargeLimit));

            ExportDataCommand.RaiseCanExecuteChanged();
        }

        public decimal FlatChargeLimit { get; set; }

        private void Help()
        {
            Aggregator.GetEvent<Prism.Events.PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowHelpViewEvent());
        }

        /// <summary>
        /// Runs once from the constructor at runtime. It sets up the timer, commands, collections
        /// and lookups from the repository caches. Then it loads the user's scheduling lookups,
        /// creates ObjectSelectorVM and restores the last selection. HandleMonthOrYearChanged here
        /// only builds days and the flat charge limit, because ReloadMonthSchedule waits for
        /// IsInitialized.
        /// </summary>
        private void Initialize()
        {
            CurrentUserToken = StatusService.CurrentUser!.U_UserID; 

			// 70 ms debounce interval for redrawing the visible zones after page or zone count
			// changes.
			_workZoneChangedTimer.Interval = TimeSpan.FromMilliseconds(70);
			_workZoneChangedTimer.Tick += _workZoneChangedTimer_Tick;

            CraftTypes = new List<S_CraftTypes>();

            ApplyLastMonthCommand = new DelegateCommand(ApplyLastMonth, CanApplyLastMonth);
            ApplyLastMonthLeaveCommand = new DelegateCommand(ApplyLastMonthLeave, CanApplyLastMonthLeave);
            SaveCommand = new DelegateCommand(Save, CanSave);
            UndoCommand = new DelegateCommand(Undo, CanUndo);
            ApproveCommand = new DelegateCommand(Approve, CanApprove);
            LockCommand = new DelegateCommand(Lock, CanLock);
            FirstPageCommand = new DelegateCommand(FirstPage);
            PreviousPageCommand = new DelegateCommand(PreviousPage);
            NextPageCommand = new DelegateCommand(NextPage);
            LastPageCommand = new DelegateCommand(LastPage);
            ChangeWorkZoneCountCommand = new DelegateCommand(ChangeWorkZoneCount, CanChangeWorkZoneCount);
            PrintCommand = new DelegateCommand(Print, CanPrint);
            PrintFastCommand = new DelegateCommand(PrintFast, CanPrint);
            HelpCommand = new DelegateCommand(Help);
            ExportDataCommand = new DelegateCommand(ExportData, CanExport);

            ZoneSchedules = new ObservableCollection<ZoneScheduleViewVM>();
            WorkZonePages = new ObservableCollection<WorkZonePage>();
            Employees = new ObservableCollection<EmployeeItem>();
            EmployeeNumbers = new ObservableCollection<EmployeeNumberItem>();
            EmployeeLookup = new Dictionary<int, Tuple<EmployeeItem, EmployeeNumberItem>>();
            CraftTypeSummary = new ObservableCollection<CraftTypeItem>();

            VisibleSchedules = new DeferrableCollection<ZoneScheduleViewVM>();

            // The feature flag overrides the default only when it is defined at all.
            if (FeatureFlags.HasFeatureFlag(FeatureFlags.SchedulingDefaultShowAllEmployees))
            {
                _defaultShowAllEmployees = FeatureFlags.IsEnabled(FeatureFlags.SchedulingDefaultShowAllEmployees);
            }
            // Set before ShowAllEmployees, so the setter's RefreshEmployeeFilter finds a
            // consistent state. When all employees are shown, it leaves the unfiltered view alone.
            _isAllEmployeeFilter = _defaultShowAllEmployees;
            ShowAllEmployees = _defaultShowAllEmployees;

            AllowRefresh = true;
            // The setter runs OnCurrentPageChanged, which does nothing for null, so no save or
            // refresh happens here.
            CurrentPage = null;

            Days = new ObservableCollection<DayItem>();
            MonthSelectorVM = new MonthSelectorVM();

            MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
            MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;

            HandleMonthOrYearChanged();

            foreach (var employee in DataService.DataRepository.E_Employees.Values)
            {
                // Each employee gets one EmployeeItem and one EmployeeNumberItem. These same
                // instances are used by the lookup and the two lists, so FindEmployee returns
                // items that the lists contain.
                EmployeeLookup[employee.E_EmployeeID] = Tuple.Create(new EmployeeItem(employee), new EmployeeNumberItem(employee));
                Employees.Add(EmployeeLookup[employee.E_EmployeeID].Item1);
                EmployeeNumbers.Add(EmployeeLookup[employee.E_EmployeeID].Item2);
            }
            // Employees are grouped by GroupingLabel and sorted by GroupSortOrder, then by name.
            // RefreshEmployeeGroupings assigns those values once month data is loaded.
            CollectionViewSource.GetDefaultView(Employees).SortDescriptions.Add(new SortDescription(nameof(EmployeeItem.GroupSortOrder), ListSortDirection.Ascending));
            CollectionViewSource.GetDefaultView(Employees).SortDescriptions.Add(new SortDescription(nameof(EmployeeItem.DisplayName), ListSortDirection.Ascending));
            CollectionViewSource.GetDefaultView(Employees).GroupDescriptions.Add(new PropertyGroupDescription(nameof(EmployeeItem.GroupingLabel)));
            CollectionViewSource.GetDefaultView(EmployeeNumbers).SortDescriptions.Add(new SortDescription($"{nameof(EmployeeItem.Child)}.{nameof(E_Employees.EmployeeNumber)}", ListSortDirection.Ascending));

            // The only choice is "T" for actual billing. A stored false or null therefore matches
            // no item when a snapshot is restored.
            ActualBillings = new ObservableCollection<ActualBillingItem>
            {
                new ActualBillingItem() { DisplayName = "T", IsActualBilling = true }
            };
            EvenOddItems = new ObservableCollection<EvenOddItem>() {
                new EvenOddItem() { DisplayName = "ger. KW", IsEven = true },
                new EvenOddItem() { DisplayName = "ung. KW", IsEven = false }
            };
            EmployeeTaxTypes = new ObservableCollection<TY_S_EmployeeTaxTypes>();
            foreach (var type in DataService.DataRepository.TY_S_EmployeeTaxTypes.Values)
                EmployeeTaxTypes.Add(type);

            WeekCycles = new ObservableCollection<TY_S_WeekCycles>();
            foreach (var cycle in DataService.DataRepository.TY_S_WeekCycles.Values)
                WeekCycles.Add(cycle);

            KeyObjectItems = new ObservableCollection<KeyObjectItem>() {
                new KeyObjectItem() { DisplayName = "Ja", IsKeyObject = true },
                new KeyObjectItem() { DisplayName = "Nein", IsKeyObject = false }
            };

            HoursRealItems = new ObservableCollection<HoursRealDeviationItem>();

            // Collects the wage types of hours deviations flagged SubstractFromFlatCharge,
            // converting each TY_S_WageTypeID to the WageType enum. Deviations without a wage type
            // are skipped.
            SubstractWageTypesFromFlatCharge = new HashSet<WageType>();

            foreach (var deviation in DataService.DataRepository.TY_S_HoursRealDeviations.Values.OrderBy(x => x.SortOrder))
            {
                HoursRealItems.Add(new HoursRealDeviationItem(deviation));
                if (deviation.SubstractFromFlatCharge)
                {
                    if (deviation.TY_S_WageTypeID.HasValue)
                    {
                        WageType type = (WageType)deviation.TY_S_WageTypeID.Value;
                        SubstractWageTypesFromFlatCharge.Add(type);
                    }
                }
            }

            // Lookup from WageType enum value to wage type record, built by casting the cache
            // keys.
            WageTypeLookup = DataService.DataRepository.TY_S_WageTypes.ToDictionary(x => (WageType)x.Key, y => y.Value);

            WageTypes = DataService.DataRepository.TY_S_WageTypes.Values.OrderBy(x => x.DisplayName).ToList();

            CraftTypes.AddNewRange(DataService.DataRepository.S_CraftTypes.Values);

            foreach (var stwt in DataService.DataRepository.TY_S_ExportSpecialWageTypes.Values.Where(x => x.IsActive))
            {
                this.ExportSpecialWageTypeItems.Add(new ExportSpecialWageTypeItem(stwt));
            }

			// Chained callbacks: wait for the data service, refresh the repository caches, then
			// load lookups for the current user. ObjectSelectorVM and the initial selection exist
			// only after this chain completes.
			DataService.ContinueInitialized(ds =>
				DataService.DataRepository.Refresh(() =>
					DataService.SchedulingRepository.GetSchedulingLookups(StatusService.CurrentUser!, result =>
					{
						LookupsResult = result;
                        ObjectSelectorVM = new ObjectSelectorVM(DataService, StatusService, result);
                        SetInitialSelections();
                    })
				)
			);
        }

        /// <summary>
        /// Export needs a selected object and month. CanSave adds no restriction.
        /// </summary>
        private bool CanExport()
        {
            return CanSave() && SelectedObject != null && MonthSelectorVM.IsMonthSelected;
        }

        public DelegateCommand ExportDataCommand { get; private set; }

        /// <summary>
        /// Saves pending changes first so the export includes them. The repository then builds CSV
        /// lines for the object and month, and they are written as UTF-8 to the file the user
        /// chooses. The suggested name combines a timestamp, year-month and object name.
        /// </summary>
        private void ExportData()
        {
            // Object, month and year are captured before the asynchronous save, so the export uses
            // the selection that was current when the command ran.
            var selectedObject = SelectedObject;
            var month = MonthSelectorVM.SelectedMonth!.Month;
            var year = MonthSelectorVM.SelectedYear;
            SaveChanges("ExportData", () =>
            {
                DataService.SchedulingRepository.CreateExportData(selectedObject!.Child.C_ObjectID, year, month, result =>
                {
                    var dialog = new SaveFileDialog()
                    {
                        FileName = $"{DateTime.Now:yyyy-MM-dd_HH-mm}_Stundenlisten_Export_{year}-{month}_{selectedObject.DisplayName}.csv",
                        DefaultExt = "csv",
                        Filter = "Excel Export|*.csv",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        Title = "Bitte wählen Sie den Speicherort und den Dateinamen für die Export-Datei",
                        CheckPathExists = true,
                        ValidateNames = true,
                        FilterIndex = 0
                    };
                    // Cancelling the dialog discards the generated lines without writing anything.
                    if (dialog.ShowDialog() == true)
                        File.WriteAllLines(dialog.FileName, result, Encoding.UTF8);
                });
            }, "Speichern der Stundenliste");
        }

        private void LastPage()
        {
            var newPage = WorkZonePages.LastOrDefault();
            var lastPage = CurrentPage;
            if (newPage != null && lastPage != newPage)
                CurrentPage = newPage;
        }

        /// <summary>
        /// Toggles IsLocked, copies it to the month schedule with an update stamp, refreshes
        /// command states and saves. When locking, it also warns about zones whose limitation date
        /// falls in the selected month, listed in zone number order.
        /// </summary>
        private void Lock()
        {
            if (CurrentMonthSchedule != null)
            {
                IsLocked = !IsLocked;
                CurrentMonthSchedule.IsLocked = IsLocked;
                CurrentMonthSchedule.H_LastUpdateTokenID = CurrentUserToken;
                CurrentMonthSchedule.H_LastUpdate = DateTime.Now;
                RefreshCommands();
                SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.Lock()", message: "Speichern der Objektsperre");
                // The warning is checked right after SaveChanges is started; it does not wait for
                // the save to complete.
                if (IsLocked)
                {
                    var limitedZones = ZoneSchedules
                        .Where(x => x.ZoneScheduleSettings.LimitationDate.HasValue &&
                            x.ZoneScheduleSettings.LimitationDate.Value.Year == MonthSelectorVM.SelectedYear &&
                            x.ZoneScheduleSettings.LimitationDate.Value.Month == MonthSelectorVM.SelectedMonth?.Month)
                        .OrderBy(x => x.Child.Number.PadLeft(5, '0')).ToList();
                    if (limitedZones.Any())
                    {
                        MessageBox.Show("Für folgende Reviere liegt im aktuellen Monat eine Befristung vor: \r\n" +
                            string.Join("\r\n", limitedZones.Select(x =>
                                $"R{x.Child.Number}: {x.ZoneScheduleSettings.SelectedEmployeeNumber!.DisplayName} - {x.ZoneScheduleSettings.SelectedEmployee!.DisplayName}: {x.ZoneScheduleSettings.LimitationDate:dd.MM.yyyy}")),
                            "ACHTUNG: Befristung im aktuellen Monat", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// NextPage and PreviousPage stay on the last or first page, and do nothing while no page
        /// is selected.
        /// </summary>
        private void NextPage()
        {
            if (CurrentPage != null)
            {
                var currentIndex = WorkZonePages.IndexOf(CurrentPage);
                if (currentIndex < WorkZonePages.Count - 1)
                {
                    CurrentPage = WorkZonePages[currentIndex + 1];
                }
            }
        }

        /// <summary>
        /// A dispatcher timer, so its Tick and the refresh it triggers run on the UI thread.
        /// </summary>
        private readonly DispatcherTimer _workZoneChangedTimer = new DispatcherTimer();
        /// <summary>
        /// Created without an owner. ContinueSaveChanges takes it before saving and releases it in
        /// the save callback or right away when there is nothing to save.
        /// </summary>
        private Mutex _saveMutex = new Mutex(false);

        public ObservableCollection<ExportSpecialWageTypeItem> ExportSpecialWageTypeItems { get; } = new ObservableCollection<ExportSpecialWageTypeItem>();

        public ObservableCollection<ActualBillingItem> ActualBillings { get; private set; }

        /// <summary>
        /// Gate checked by RefreshSchedules and OnCurrentPageChanged. It is turned off while
        /// ZoneSchedules is being rebuilt and turned back on when the rebuild finishes.
        /// </summary>
        private bool AllowRefresh { get; set; }

        public DelegateCommand ApplyLastMonthCommand { get; set; }

        public DelegateCommand ApplyLastMonthLeaveCommand { get; set; }

        public DelegateCommand ApproveCommand { get; set; }

        public DelegateCommand ChangeWorkZoneCountCommand { get; set; }

        public IConfigService ConfigService { get; }

        /// <summary>
        /// List aller Arbeitszeittypen (Aktuell nur Urlaub)
        /// </summary>
        public IList<S_CraftTypes> CraftTypes { get; private set; }

        public ObservableCollection<CraftTypeItem> CraftTypeSummary { get; private set; }

        public SOLVONEX.SharedLibrary.Helper.FederalStates CurrentFederalState { get; private set; }

        public S_MonthSchedules? CurrentMonthSchedule { get; private set; }

        private WorkZonePage? _currentPage;

        /// <summary>
        /// The setter always runs OnCurrentPageChanged, even when the same page is assigned again.
        /// That saves pending edits and restarts the refresh timer.
        /// </summary>
        public WorkZonePage? CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                OnCurrentPageChanged();
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }

        /// <summary>
        /// The current user's U_UserID, written into every audit token field set by this class.
        /// </summary>
        public int CurrentUserToken { get; private set; }

        public IDataService DataService { get; }

        public ObservableCollection<DayItem> Days { get; private set; }

        public Dictionary<int, Tuple<EmployeeItem, EmployeeNumberItem>> EmployeeLookup { get; private set; }

        public ObservableCollection<EmployeeNumberItem> EmployeeNumbers { get; private set; }

        public ObservableCollection<EmployeeItem> Employees { get; private set; }

        public ObservableCollection<TY_S_EmployeeTaxTypes> EmployeeTaxTypes { get; private set; }

        public ObservableCollection<EvenOddItem> EvenOddItems { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }

        /// <summary>
        /// Users with write access may edit months that are not locked; administrators with write
        /// access may also edit locked ones. ContinueSaveChanges skips saving when this is false.
        /// </summary>
        public bool HasUserWriteAccess
        {
            get { return StatusService.HasUserWriteAccess && (StatusService.HasUserAdministrativeAccess || !IsLocked); }
        }

        public DelegateCommand HelpCommand { get; set; }

        public IDictionary<short, TY_S_HoursRealDeviations> HoursRealDeviations => DataService.DataRepository.TY_S_HoursRealDeviations;

        public ObservableCollection<HoursRealDeviationItem> HoursRealItems { get; private set; }

        public bool IsContentEnabled
        {
            get { return IsReadyForUserInput && (SelectedObject != null); }
        }

        public bool IsEditEnabled
        {
            get { return HasUserWriteAccess && IsReadyForUserInput; }
        }

        /// <summary>
        /// Set in SetInitialSelections. Until then ReloadMonthSchedule and the object-change
        /// handler do nothing.
        /// </summary>
        public bool IsInitialized { get; private set; }

        private bool _isLocked = false;

        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                OnIsLockedChanged();
                RaisePropertyChanged(nameof(IsLocked));
            }
        }

        /// <summary>
        /// True when the loaded month schedule begins on or after NewTaxModeDay. It is set in
        /// ReloadMonthSchedule.
        /// </summary>
        public bool IsNewTaxMode { get; private set; }

        private bool _isReadyForUserInput = false;

        /// <summary>
        /// Cleared while a month reload runs. ReloadMonthSchedule returns early while it is false,
        /// so a second reload cannot start in the middle of one. The setter also raises the two
        /// properties derived from it.
        /// </summary>
        public bool IsReadyForUserInput
        {
            get { return _isReadyForUserInput; }
            set
            {
                _isReadyForUserInput = value;
                RaisePropertyChanged(nameof(IsReadyForUserInput));
                RaisePropertyChanged(nameof(IsContentEnabled));
                RaisePropertyChanged(nameof(IsEditEnabled));
            }
        }

        public ObservableCollection<KeyObjectItem> KeyObjectItems { get; set; }

        public DelegateCommand LastPageCommand { get; private set; }

        public DelegateCommand LockCommand { get; set; }

        public ISchedulingLookupsDataResult? LookupsResult { get; private set; }

        public ISchedulingMonthDataResult? MonthScheduleResult { get; private set; }

        public MonthSelectorVM MonthSelectorVM { get; set; }

        public DelegateCommand NextPageCommand { get; private set; }

        private ObjectSelectorVM? _objectSelectorVM;

        /// <summary>
        /// The setter moves the ObjectChanged subscription from the old instance to the new one, so
        /// only one selector drives this view model.
        /// </summary>
        public ObjectSelectorVM? ObjectSelectorVM
        {
            get { return _objectSelectorVM; }
            set
            {
                if (_objectSelectorVM != null)
                    _objectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;
                _objectSelectorVM = value;
                if (_objectSelectorVM != null)
                    _objectSelectorVM.ObjectChanged += ObjectSelectorVM_ObjectChanged;
                RaisePropertyChanged(nameof(ObjectSelectorVM));
            }
        }

        public DelegateCommand PreviousPageCommand { get; private set; }

        public DelegateCommand PrintCommand { get; private set; }

        private bool _singleWorkzonePrint = false;

        /// <summary>
        /// When true, PrintZoneSchedules puts one zone on each printed page instead of three.
        /// </summary>
        public bool SingleWorkzonePrint
        {
            get { return _singleWorkzonePrint; }
            set
            {
                if (value == _singleWorkzonePrint)
                    return;
                _singleWorkzonePrint = value;
                RaisePropertyChanged(nameof(SingleWorkzonePrint));
            }
        }

        public bool PrintEmptyWorkZones
        {
            get { return _printEmptyWorkZones; }
            set
            {
                if (value == _printEmptyWorkZones)
                    return;
                _printEmptyWorkZones = value;
                RaisePropertyChanged(nameof(PrintEmptyWorkZones));
            }
        }

        public DelegateCommand PrintFastCommand { get; set; }

        public FileInfo? PrintTempFile { get; set; }

        /// <summary>
        /// Builds the print pages on every read. Zones without an employee are skipped unless
        /// PrintEmptyWorkZones is set. Pages hold three zones, or one for SingleWorkzonePrint.
        /// Example: 7 zones give pages with 3, 3 and 1 zone, and each page gets TotalPages 3.
        /// </summary>
        public List<PrintZoneSchedule> PrintZoneSchedules
        {
            get
            {
                var result = new List<PrintZoneSchedule>();
                var takeCount = SingleWorkzonePrint ? 1 : 3;
                var pageCnt = 1;

                var statusService = SharedLib.ServiceLocator.Current.GetInstance<INavigationStatusService>();
                var version = $"v. {statusService.ClientVersion} © Northwind Labs {DateTime.Now.Year}";

                var schedules = ZoneSchedules
                    .Where(x => PrintEmptyWorkZones || x.ZoneScheduleSettings.SelectedEmployee != null)
                    .ToList();
                for (int skip = 0; skip < schedules.Count; skip += takeCount)
                {
                    var toBePrinted = schedules.Skip(skip).Take(takeCount).ToList();
                    var toBePrintedItem = new PrintZoneSchedule()
                    {
                        Schedule1 = toBePrinted.Count > 0 ? toBePrinted[0] : null,
                        Schedule2 = toBePrinted.Count > 1 ? toBePrinted[1] : null,
                        Schedule3 = toBePrinted.Count > 2 ? toBePrinted[2] : null,
                        Page = pageCnt++,
                        Parent = this,
                        Version = version
                    };
                    result.Add(toBePrintedItem);
                    // A short page can only be the last one. With an exact multiple, such as 6
                    // zones, the for condition ends the loop instead.
                    if (toBePrinted.Count != takeCount)
                        break;
                }
                foreach (var rowItem in result)
                    rowItem.TotalPages = result.Count;
                return result;
            }
        }

        public DelegateCommand SaveCommand { get; private set; }

        private CompanyItem? _selectedCompany;

        public CompanyItem? SelectedCompany
        {
            get { return _selectedCompany; }
            set
            {
                _selectedCompany = value;
                RaisePropertyChanged(nameof(SelectedCompany));
            }
        }

        private ObjectItem? _selectedObject;

        public ObjectItem? SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                RaisePropertyChanged(nameof(SelectedObject));
                RaisePropertyChanged(nameof(IsContentEnabled));
            }
        }

        public ISettingsService Settings { get; }

        private bool _showAllEmployees;

        public bool ShowAllEmployees
        {
            get { return _showAllEmployees; }
            set
            {
                _showAllEmployees = value;
                OnShowAllEmployeesChanged();
                RaisePropertyChanged(nameof(ShowAllEmployees));
            }
        }

        /// <summary>
        /// The three ShowSchedule flags are set by RefreshSchedules and say which of the three zone
        /// slots on the page are filled.
        /// </summary>
        private bool _showSchedule1;

        public bool ShowSchedule1
        {
            get { return _showSchedule1; }
            set
            {
                _showSchedule1 = value;
                RaisePropertyChanged(nameof(ShowSchedule1));
            }
        }

        private bool _showSchedule2;

        public bool ShowSchedule2
        {
            get { return _showSchedule2; }
            set
            {
                _showSchedule2 = value;
                RaisePropertyChanged(nameof(ShowSchedule2));
            }
        }

        private bool _showSchedule3;

        public bool ShowSchedule3
        {
            get { return _showSchedule3; }
            set
            {
                _showSchedule3 = value;
                RaisePropertyChanged(nameof(ShowSchedule3));
            }
        }

        public INavigationStatusService StatusService { get; }

        /// <summary>
        /// Keyed by S_ZoneScheduleID and replaced as a whole by RefreshSubstituteZoneItems on each
        /// reload or zone count change.
        /// </summary>
        public Dictionary<int, SubstituteZoneItem?> SubstituteZoneItems { get; set; }

        public HashSet<WageType> SubstractWageTypesFromFlatCharge { get; private set; }

        public DelegateCommand UndoCommand { get; set; }

        public DeferrableCollection<ZoneScheduleViewVM> VisibleSchedules { get; private set; }

        public Dictionary<WageType, TY_S_WageTypes?> WageTypeLookup { get; private set; }

        public List<TY_S_WageTypes> WageTypes { get; private set; }

        public ObservableCollection<TY_S_WeekCycles> WeekCycles { get; private set; }

        private int _workZoneCount;

        public int WorkZoneCount
        {
            get { return _workZoneCount; }
            set
            {
                _workZoneCount = value;
                RaisePropertyChanged(nameof(WorkZoneCount));
            }
        }

        /// <summary>
        /// Set when a restored snapshot carried a different zone count. ReloadMonthScheduleFinish
        /// consumes it once and runs ChangeWorkZoneCount.
        /// </summary>
        private bool _workZoneCountChangedDelayed;

        public ObservableCollection<WorkZonePage> WorkZonePages { get; private set; }

        public ObservableCollection<ZoneScheduleViewVM> ZoneSchedules { get; private set; }

        #region Events
        
        /// <summary>
        /// The close is held back until pending changes are saved. The save continuation then marks
        /// this view model's intercept as finished.
        /// </summary>
        private void OnApplicationClosing(IApplicationClosingNotification notification)
        {
            // Prevent application from automatically terminating inside a try catch block instead of having async method
            notification.InterceptClose(this);
            SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.OnApplicationClosing", () => 
            {
                notification.Intercepters[this] = true;
            }, message: "Speichern der Stundenliste");
        }

        /// <summary>
        /// Adds lines describing the current month, cost unit and zone page to the metadata of a
        /// problem report. Any exception is ignored.
        /// </summary>
        private void OnCollectMetadata(ICollectNavigatedContextMetadata notification)
        {
            try
            {
                notification.Metadata.Add($"Stundenliste (bitte Revier konkretisieren wenn möglich)");
                if (MonthSelectorVM.SelectedMonth != null)
                    notification.Metadata.Add($"Monat: {MonthSelectorVM.SelectedMonth.DisplayName} {MonthSelectorVM.SelectedYear}");
                if (SelectedObject != null)
                    notification.Metadata.Add($"KST: {SelectedCompany!.Child.CompanyNumber} / {SelectedObject.Child.CostUnit} - {SelectedObject.Child.Name}");
                if (CurrentPage != null)
                    notification.Metadata.Add($"Reviere: " + CurrentPage.DisplayName);
                notification.Metadata.Add("");
                notification.Metadata.Add("Genaue Beschreibung des Problems:");
                notification.Metadata.Add(" ");
            }
            catch { }
        }

        /// <summary>
        /// Remembers the first zone of the new page as LastWorkZone, restarts the debounce timer if
        /// refresh is allowed, and saves pending edits.
        /// </summary>
        private void OnCurrentPageChanged()
        {
            if (CurrentPage != null)
            {
                // First() cannot fail here, because RefreshWorkZonePages never creates an empty
                // page.
                var firstZone = ZoneSchedules.FirstOrDefault(x => x.Child == CurrentPage.InnerPages.First());
                if (firstZone != null)
                    Settings.LastWorkZone = firstZone.Child.C_WorkZoneID;
                if (AllowRefresh)
                {
                    _workZoneChangedTimer.Stop();
                    _workZoneChangedTimer.Start();
                }

                // Every page switch saves, so edits on the previous page are persisted before
                // other zones are shown.
                SaveChanges(nameof(OnCurrentPageChanged), message: "Speichern der Stundenliste");
            }
        }

        private void OnIsLockedChanged()
        {
            RaisePropertyChanged(nameof(IsEditEnabled));
        }

        /// <summary>
        /// Unsubscribes from application events, saves pending edits and detaches from the object
        /// selector.
        /// </summary>
        public override void OnNavigatedFrom(Prism.Navigation.Regions.NavigationContext navigationContext)
        {
            UnregisterFromEvents();
            SaveChanges(nameof(OnNavigatedFrom), message: "Speichern der Stundenliste");
            if (_objectSelectorVM != null)
                _objectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, however often the
        /// view is entered.
        /// </summary>
        public override void OnNavigatedTo(Prism.Navigation.Regions.NavigationContext navigationContext)
        {
            RegisterForEvents();
            if (_objectSelectorVM != null)
            {
                _objectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;
                _objectSelectorVM.ObjectChanged += ObjectSelectorVM_ObjectChanged;
            }
        }

        private void OnShowAllEmployeesChanged()
        {
            RefreshEmployeeFilter();
        }

        private void PreviousPage()
        {
            if (CurrentPage != null)
            {
                var currentIndex = WorkZonePages.IndexOf(CurrentPage);
                if (currentIndex > 0)
                {
                    CurrentPage = WorkZonePages[currentIndex - 1];
                }
            }
        }

        /// <summary>
        /// Print and PrintFast publish the same dialog event and differ only in its second
        /// argument.
        /// </summary>
        private void Print()
        {
            Aggregator.GetEvent<Prism.Events.PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowPrintViewEvent(this, false, false));
        }

        private void PrintFast()
        {
            Aggregator.GetEvent<Prism.Events.PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowPrintViewEvent(this, true, false));
        }

        #endregion Events
        
        private void RefreshCommands()
        {
            SaveCommand.RaiseCanExecuteChanged();
            UndoCommand.RaiseCanExecuteChanged();
            ApproveCommand.RaiseCanExecuteChanged();
            ApplyLastMonthCommand.RaiseCanExecuteChanged();
            ApplyLastMonthLeaveCommand.RaiseCanExecuteChanged();
            ChangeWorkZoneCountCommand.RaiseCanExecuteChanged();
            PrintCommand.RaiseCanExecuteChanged();
            PrintFastCommand.RaiseCanExecuteChanged();
            LockCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// For each craft type, sums the positive HoursTotal of addition details. Day rows that are
        /// limited, discharged or flagged DoNotCountAdditionDetailItems are left out. Only craft
        /// types with a positive total are listed, together with a text of zone, date and hours per
        /// counted entry.
        /// </summary>
        public void RefreshCraftTypeSummary()
        {
            CraftTypeSummary.Clear();
            if (DataService.DataRepository.S_CraftTypes.Any())
            {
                foreach (var craftType in DataService.DataRepository.S_CraftTypes.Values)
                {
                    StringBuilder sourceSummary = new StringBuilder();

                    var toCountMinutes = ZoneSchedules.SelectMany(x => x.DayRows)
                        .Where(x => x.IsLimitedOrDischarged == false && !x.DoNotCountAdditionDetailItems)
                        .SelectMany(x => x.AdditionDetailItems)
                        .Where(x => x.S_CraftTypeID == craftType.S_CraftTypeID && !string.IsNullOrWhiteSpace(x.HoursTotal))
                        .Select(x =>
                        {
                            // Values are parsed from display strings. Unparsable or non-positive
                            // values add 0 and produce no summary line.
                            var dVal = PrimitiveConversions.GetDoubleFromString(x.HoursTotal);
                            if (dVal > 0)
                            {
                                sourceSummary.AppendLine($"R{x.Parent.Parent.Child.Number} / {x.Parent.Day.Day.ToShortDateString()}: {x.HoursTotal}h");
                                return (decimal)dVal!.Value;
                            }
                            return 0m;
                        }).ToList();

                    // Decimal rounding to two places, away from zero. Example: 1.255 + 2 = 3.255
                    // becomes 3.26.
                    var hoursTotal = (double)(toCountMinutes.Any() ? Math.Round(toCountMinutes.Sum(), 2, MidpointRounding.AwayFromZero) : 0m);
                    if (hoursTotal > 0)
                        CraftTypeSummary.Add(new CraftTypeItem(craftType, hoursTotal, hoursTotal, sourceSummary.ToString()));
                }
            }
        }

        private void RefreshDayItemsForObject()
        {
            if (SelectedObject != null)
            {
                foreach (var day in Days)
                {
                    day.RefreshForObject(SelectedObject);
                }
            }
        }

        /// <summary>
        /// Showing all employees removes the filter. Otherwise the view keeps employees assigned to
        /// some zone plus groups 1 and 2.
        /// </summary>
        private void RefreshEmployeeFilter()
        {
            if (ShowAllEmployees)
            {
                if (!_isAllEmployeeFilter)
                {
                    _isAllEmployeeFilter = true;
                    CollectionViewSource.GetDefaultView(Employees).Filter = null;
                }
            }
            else
            {
                // WHEN ALL EMPLOYEES IS FALSE
                _isAllEmployeeFilter = false;
                var assignedEmployees = new HashSet<int>(
                    ZoneSchedules.Where(x => x.ZoneScheduleSettings.SelectedEmployee != null)
                    .Select(x => x.ZoneScheduleSettings.SelectedEmployee!.Child.E_EmployeeID).ToList()
                );
                // The assigned set is captured now, so later assignments appear only after the
                // filter is rebuilt.
                CollectionViewSource.GetDefaultView(Employees).Filter = item => assignedEmployees.Contains(((EmployeeItem)item).Child.E_EmployeeID) || ((EmployeeItem)item).GroupSortOrder < 3;
            }
        }

        /// <summary>
        /// Sorts employees into three groups, first match wins: 1 = the object is their default, 2
        /// = assigned to the current user, 3 = all others. The filter is then reapplied because it
        /// depends on these groups.
        /// </summary>
        private void RefreshEmployeeGroupings()
        {
            if (LookupsResult?.UserAssignedEmployees != null)
            {
                if ((MonthScheduleResult?.EmployeesWithObjectAsDefault != null) &&
                    (SelectedObject != null))
                {
                    foreach (var employee in Employees)
                    {
                        if (employee.Child != null)
                        {
                            var employeeId = employee.Child.E_EmployeeID;
                            if (MonthScheduleResult.EmployeesWithObjectAsDefault.Contains(employeeId))
                            {
                                employee.GroupingLabel = "Standardkostenstelle";
                                employee.GroupSortOrder = 1;
                            }
                            else if (LookupsResult.UserAssignedEmployees.Any(x => x.E_EmployeeID == employeeId))
                            {
                                employee.GroupingLabel = "Bereichsleiterzuordnungen";
                                employee.GroupSortOrder = 2;
                            }
                            else
                            {
                                employee.GroupingLabel = "Alle weiteren (ausleihen)";
                                employee.GroupSortOrder = 3;
                            }
                        }
                    }

                    RefreshEmployeeFilter();
                }
            }
        }

        private bool _isRefreshingEmployeeLimits = false;
        private Guid _refreshEmployeeDialogID;

        /// <summary>
        /// Works through the employee set one entry at a time. It takes the first ID, asks the
        /// validator asynchronously, applies the warning flag to every zone with that employee, and
        /// recurses with the rest. An empty set hides the loading dialog and clears the busy flag.
        /// </summary>
        public void RefreshEmployeeLimit(HashSet<int> employees, short year, short month)
        {
            if (employees.Count == 0)
            {
                SharedLib.ServiceLocator.Current.GetInstance<ILoadingDialogService>().HideDialog(_refreshEmployeeDialogID);
                _isRefreshingEmployeeLimits = false;
                return;
            }

            var id = employees.First();
            var remainingEmployees = new HashSet<int>(employees.Skip(1));
            // A result is applied, and the next employee requested, only when the completed result
            // is for the requested year and month.
            EmployeeLimitValidator.GetFlatChargeLimit(DataService, ConfigService, id, FindEmployee(id)?.DisplayName ?? "<unbekannt>", year, month, (completed) =>
            {
                if (completed.Year == year && completed.Month == month)
                {
                    var existingZoneSchedules = ZoneSchedules.ToArray();
                    foreach (var zone in existingZoneSchedules)
                    {
                        if (zone.ZoneScheduleSettings.SelectedEmployee?.Child.E_EmployeeID == completed.EmployeeID)
                        {
                            // When simple the show property is true, this would invoke await -> but we don't have to wait for the other call here ...
                            zone.ZoneScheduleSettings.ShowFlatChargeWarning = completed.ShowFlatChargeWarning;
                        }
                    }
                    RefreshEmployeeLimit(remainingEmployees, year, month);
                }
            });
        }

        /// <summary>
        /// The busy flag allows only one validation chain at a time. onlyVisible limits it to the
        /// zones on the current page (after Save) instead of all zones (after a reload).
        /// </summary>
        private void RefreshEmployeeLimitValidations(bool onlyVisible)
        {
            var year = MonthSelectorVM?.SelectedYear;
            var month = MonthSelectorVM?.SelectedMonth?.Month;

            if (year != null && month != null && !_isRefreshingEmployeeLimits)
            {
                _isRefreshingEmployeeLimits = true;
                var employees = new HashSet<int>(
                    (onlyVisible? VisibleSchedules.ToList() : ZoneSchedules.ToList())
                        .Where(x => x.ZoneScheduleSettings.SelectedEmployee != null)
                        .Select(x => x.ZoneScheduleSettings.SelectedEmployee.Child.E_EmployeeID)
                );
                if (employees.Any())
                {
                    _refreshEmployeeDialogID = SharedLib.ServiceLocator.Current.GetInstance<ILoadingDialogService>().ShowDialog("Aktualisieren der Arbeitnehmer Limits...", false, null).ID;
                    RefreshEmployeeLimit(employees, year.Value, month.Value);
                } else
                {
                    _isRefreshingEmployeeLimits = false;
                }
            }
        }

        /// <summary>
        /// Fills VisibleSchedules with the current page's zones inside DeferRefresh, so bound views
        /// update once, and sets the three slot flags.
        /// </summary>
        private void RefreshSchedules()
        {
            if (AllowRefresh)
            {
                // tries is decremented on each exception and the loop runs while it is above 1, so
                // there are at most two attempts. Exceptions are not reported.
                var tries = 3;
                var succeeded = false;
                do
                {
                    try
                    {
                        using (VisibleSchedules.DeferRefresh())
                        {
                            VisibleSchedules.Clear();
                            var currentPage = this.CurrentPage;
                            foreach (var zone in ZoneSchedules.Where(x => currentPage.InnerPages.Contains(x.Child)))
                            {
                                VisibleSchedules.Add(zone);
                            }
                            ShowSchedule1 = VisibleSchedules.Count > 0;
                            ShowSchedule2 = VisibleSchedules.Count > 1;
                            ShowSchedule3 = VisibleSchedules.Count > 2;
                        }
                        succeeded = true;
                    }
                    catch (Exception)
                    {
                        //continue loop
                        tries -= 1;
                    }                    
                } while (tries > 1 && !succeeded);
            }
        }

        /// <summary>
        /// Creates one substitute item for each given work zone that has a zone schedule row in the
        /// current month.
        /// </summary>
        private void RefreshSubstituteZoneItems(List<C_WorkZones> currentWorkZones)
        {
            SubstituteZoneItems = new Dictionary<int, SubstituteZoneItem?>();

            foreach (var workZone in currentWorkZones)
            {
                var zoneSchedule = MonthScheduleResult!.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == workZone.C_WorkZoneID &&
                    x.S_MonthScheduleID == CurrentMonthSchedule!.S_MonthScheduleID);
                if (zoneSchedule != null)
                {
                    SubstituteZoneItems[zoneSchedule.S_ZoneScheduleID] = new SubstituteZoneItem(zoneSchedule, workZone);
                }
            }
        }

        /// <summary>
        /// Splits ZoneSchedules, in their existing order, into pages of three. Example: 7 zones
        /// give 3 pages, the last with one zone; no zones give no pages.
        /// </summary>
        private void RefreshWorkZonePages()
        {
            WorkZonePages.Clear();
            for (int skip = 0; skip < ZoneSchedules.Count; skip += 3)
            {
                var newPage = new WorkZonePage();
                newPage.InnerPages.AddRange(ZoneSchedules.Skip(skip).Take(3).Select(x => x.Child));
                WorkZonePages.Add(newPage);
            }
        }

        private void RegisterForEvents()
        {
            Aggregator.GetEvent<Prism.Events.PubSubEvent<IApplicationClosingNotification>>().Subscribe(OnApplicationClosing, Prism.Events.ThreadOption.PublisherThread);
            Aggregator.GetEvent<Prism.Events.PubSubEvent<ICollectNavigatedContextMetadata>>().Subscribe(OnCollectMetadata, Prism.Events.ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Runs only after initialization, with an object and month selected, and while no other
        /// reload is in progress. It saves pending edits, loads the month's data, creates a missing
        /// month schedule, rebuilds the zone view models, offers a snapshot and then finishes in
        /// ReloadMonthScheduleFinish.
        /// </summary>
        private void ReloadMonthSchedule()
        {
            if (IsInitialized &&
                (SelectedObject != null) &&
                (MonthSelectorVM.SelectedMonth != null) &&
                (MonthSelectorVM.SelectedYear != 0) &&
                IsReadyForUserInput)
            {
                IsReadyForUserInput = false;
                var month = MonthSelectorVM.SelectedMonth.Month;
                var year = MonthSelectorVM.SelectedYear;
                var cObject = SelectedObject.Child.C_ObjectID;
                // Stored so SetInitialSelections can preselect this object on the next start.
                Settings.LastObject = cObject;

                // Edits made under the previous object or month are saved before anything is
                // replaced.
                SaveChanges("SaveBeforeReloadMonthSchedule", () =>
                {
                    DataService.SchedulingRepository.GetSchedulingForMonthAndObject(cObject, month, year, includeBilling: false, result =>
                    {
                        if (result?.S_MonthSchedules != null)
                        {
                            MonthScheduleResult = result;
                            var lastMonthSchedule = CurrentMonthSchedule;
                            // The month schedule for the requested month and year. The previous
                            // one is kept in lastMonthSchedule to detect a switch.
                            CurrentMonthSchedule = MonthScheduleResult.S_MonthSchedules.FirstOrDefault(x => x.Month == month && x.Year == year);
                            bool isNewSchedule = true;
                            List<C_WorkZones> currentWorkZones;
                            // No schedule yet: one is created with the number of active zones, and
                            // ReloadMonthSchedule is passed as its completion. IsReadyForUserInput
                            // is turned back on first, because that second run would otherwise
                            // return early.
                            if (CurrentMonthSchedule == null)
                            {
                                //Neuen Stundenplan mit Basisdaten (Arbeitszeit) anlegen
                                var workZoneCount = DataService.DataRepository.C_WorkZones.Values
                                    .Count(x => x.C_ObjectID == cObject && x.IsActive);
                                IsReadyForUserInput = true;
                                DataService.SchedulingRepository.CreateMonthSchedule(
                                    cObject, month, year, workZoneCount,
                                    CurrentUserToken, ReloadMonthSchedule);
                            }
                            else
                            {
                                IsNewTaxMode = CurrentMonthSchedule.BeginTime >= NewTaxModeDay;
                                // Snapshots are offered only when a different month schedule is
                                // loaded, so reloading the same month does not ask again.
                                isNewSchedule = (lastMonthSchedule?.S_MonthScheduleID != CurrentMonthSchedule.S_MonthScheduleID);
                                IsLocked = CurrentMonthSchedule.IsLocked ?? false;
                                WorkZoneCount = CurrentMonthSchedule.WorkZoneCount;
                                // The month shows the first WorkZoneCount active zones in padded
                                // number order.
                                currentWorkZones = DataService.DataRepository.C_WorkZones.Values
                                    .Where(x => x.C_ObjectID == cObject && x.IsActive)
                                    .OrderBy(x => x.Number.PadLeft(5, '0')).Take(WorkZoneCount).ToList();
                                // Refresh stays off until ReloadMonthScheduleFinish, so the timer
                                // does not redraw while the zones are being rebuilt.
                                AllowRefresh = false;
                                ZoneSchedules.Clear();
                                RefreshSubstituteZoneItems(currentWorkZones);
                                foreach (var workZone in currentWorkZones)
                                {
                                    ZoneSchedules.Add(new ZoneScheduleViewVM(this, workZone));
                                }
                                // A snapshot with a different zone count sets the delayed flag.
                                // The count change itself waits until the view is ready.
                                if (isNewSchedule)
                                {
                                    var createdSnapshot = Snapshot.LoadSnapshot(CurrentUserToken, CurrentMonthSchedule.S_MonthScheduleID);
                                    if (createdSnapshot != null)
                                    {
                                        _workZoneCountChangedDelayed = ApplySnapshot(createdSnapshot); // Checks transfer schedule data and workzonecount
                                    }
                                }
                                // If the context has pending changes at this point, they are saved
                                // before finishing. Otherwise finishing continues directly.
                                if (DataService.Context.HasChanges())
                                {
                                    SaveChanges("SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.ReloadMonthSchedule()", ReloadMonthScheduleFinish,
                                        $"Anlegen der Daten von Objekt '{SelectedObject.DisplayName}' für {new DateTime(year, month, 1):MMMM yyyy}");
                                }
                                else
                                    ReloadMonthScheduleFinish();
                            }
                        }
                        else
                        {
                            IsReadyForUserInput = true;
                            MessageBox.Show("Bitte versuchen Sie es erneut. Sollte der Fehler weiterhin auftreten, starten Sie das Programm bitte neu.",
                                "Fehler beim Laden der Daten!", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    });
                }, message: "Speichern der Stundenliste");
            }
        }

        /// <summary>
        /// Recalculates every zone and rebuilds the pages. It then selects the page holding the
        /// remembered work zone, or the first page, assigns employee groups and command states, and
        /// enables input and refresh. After that it redraws, applies a delayed zone count change,
        /// and refreshes the craft type summary and all employee limits.
        /// </summary>
        private void ReloadMonthScheduleFinish()
        {
            foreach (var zone in ZoneSchedules)
            {
                zone.RecalculateAll();
            }

            RefreshWorkZonePages();

            // 0 means no zone is remembered. A remembered zone that is not shown this month also
            // falls back to the first page.
            if (Settings.LastWorkZone != 0)
            {
                var lastWorkZone = ZoneSchedules.Select(x => x.Child).FirstOrDefault(x => x.C_WorkZoneID == Settings.LastWorkZone);
                if (lastWorkZone != null)
                {
                    var cPage = WorkZonePages.FirstOrDefault(x => x.InnerPages.Contains(lastWorkZone));
                    CurrentPage = cPage ?? WorkZonePages.FirstOrDefault();
                }
                else
                    CurrentPage = WorkZonePages.FirstOrDefault();
            }
            else
                CurrentPage = WorkZonePages.FirstOrDefault();
            RefreshEmployeeGroupings();
            RefreshCommands();
            IsReadyForUserInput = true;
            AllowRefresh = true;
            RefreshSchedules();
            // Runs once the view is ready, because ChangeWorkZoneCount reads ZoneSchedules and
            // switches AllowRefresh itself.
            if (_workZoneCountChangedDelayed)
            {
                _workZoneCountChangedDelayed = false;
                ChangeWorkZoneCount();
            }
            RefreshCraftTypeSummary();
            // false checks all zones, not only the visible ones.
            RefreshEmployeeLimitValidations(false);
        }

        private void Save()
        {
            SaveChanges("SaveCommand", () =>
            {
                RefreshEmployeeLimitValidations(true);
            }, message: "Speichern der Stundenliste");
        }

        /// <summary>
        /// For users with write access but no administrative access on an unlocked month, the lock
        /// state is first re-read from the database. If it is now locked, IsLocked is updated, the
        /// user is warned and the zone edits are rejected. ContinueSaveChanges then skips saving
        /// because HasUserWriteAccess is false, but it still runs the continuation.
        /// </summary>
        public void SaveChanges(string sourceName, Action? completedAction = null, string message = "Speichern der Stundenliste")
        {
            // Refresh isLock value
            if (StatusService.HasUserWriteAccess && !StatusService.HasUserAdministrativeAccess && !IsLocked && CurrentMonthSchedule != null)
            {
                DataService.SchedulingRepository.RefreshIsLockedForCurrentMonthSchedule(CurrentMonthSchedule.S_MonthScheduleID, IsLocked, isLocked =>
                {
                    if (IsLocked != isLocked)
                    {
                        IsLocked = isLocked;
                        MessageBox.Show("Das Objekt wurde zwischenzeitlich gesperrt. Ihre etwaigen Änderungen werden nicht gespeichert!",
                            "Objektsperre", MessageBoxButton.OK, MessageBoxImage.Warning);
                        Undo();
                    }
                    ContinueSaveChanges(sourceName, completedAction, message);
                });
            } else
            {
                // Skip sync call for locks
                ContinueSaveChanges(sourceName, completedAction, message);
            }
        }

        /// <summary>
        /// Without write access only the continuation runs. Otherwise it takes the mutex, commits
        /// the zone view model edits into the entities, and, if the context has changes, writes a
        /// snapshot and saves asynchronously. The callback deletes the snapshot whatever the save
        /// result, runs the continuation and releases the mutex.
        /// </summary>
        private void ContinueSaveChanges(string sourceName, Action? completedAction, string message)
        {
            if (!HasUserWriteAccess)
            {
                completedAction?.Invoke();
                return;
            }

            // Synchronisation falls SaveChanges nach Release of first snapshot save for laggy consturcts (for example inside method Approve)... 
            this._saveMutex.WaitOne();

            // AcceptChanges must run before the HasChanges check, so that edits still held in the
            // view models are seen as context changes.
            foreach (var uiObject in ZoneSchedules)
                uiObject.AcceptChanges();

            if (DataService.IsContextInitialized && DataService.Context.HasChanges())
            {
                Snapshot? createdSnapshot = null;
                // A snapshot is written only once the month schedule has a database ID, because
                // snapshots are looked up by that ID.
                if (CurrentMonthSchedule?.S_MonthScheduleID > 0)
                    createdSnapshot = CreateSnapshot();

                DataService.SaveChanges(result =>
                {
                    // Once the save callback runs, the snapshot is no longer needed. Only a save
                    // that never completed leaves the file behind for ApplySnapshot.
                    if (createdSnapshot != null)
                    {
                        createdSnapshot.DeleteSnapshot();
                        createdSnapshot = null;
                    }
                    completedAction?.Invoke();
                    this._saveMutex.ReleaseMutex();
                }, message, $"SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.SaveChanges({sourceName})");
            }
            else
            {
                completedAction?.Invoke();
                this._saveMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Preselects the last used object if it still exists and is assigned to the user; -1
        /// stands in when no object was stored. IsInitialized and IsReadyForUserInput are set
        /// before the selection, so the resulting object change loads data.
        /// </summary>
        private void SetInitialSelections()
        {
            //Vorauswahl der letzten Auswahl
            if (DataService.DataRepository.C_Objects.TryGetValue(Settings.LastObject ?? -1, out var cObject) &&
                ObjectSelectorVM!.AssignedObjects.ContainsKey(cObject.C_ObjectID))
            {
                var firstObject = ObjectSelectorVM.FederalStates
                    .SelectMany(x => x.Companies).SelectMany(x => x.Objects)
                    .FirstOrDefault(x => x.Child.C_ObjectID == cObject.C_ObjectID);
                IsInitialized = true;
                IsReadyForUserInput = true;
                if (firstObject != null)
                    firstObject.IsSelected = true;
            }
            else
            {
                IsInitialized = true;
                IsReadyForUserInput = true;
            }
        }

        /// <summary>
        /// Calls RejectChanges on every zone view model. The data context itself is not touched
        /// here.
        /// </summary>
        private void Undo()
        {
            foreach (var uiObject in ZoneSchedules)
                uiObject.RejectChanges();
        }

        private void UnregisterFromEvents()
        {
            Aggregator.GetEvent<Prism.Events.PubSubEvent<IApplicationClosingNotification>>().Unsubscribe(OnApplicationClosing);
            Aggregator.GetEvent<Prism.Events.PubSubEvent<ICollectNavigatedContextMetadata>>().Unsubscribe(OnCollectMetadata);
        }
    }
}
