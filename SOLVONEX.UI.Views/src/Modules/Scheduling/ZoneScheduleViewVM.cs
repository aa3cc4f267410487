/*
 * Drives the monthly schedule grid for one work zone inside the scheduling parent view model.
 * Initialize finds or creates the zone's schedule record, builds the settings view model and adds
 * one DayRowItem per parent day. Each weekday controller turns manual advice, or work start, end
 * and breaks, into an hours total and day rate. RefreshCalculations then derives each row's target
 * hours and markers, runs the settings sums and sets the percentage markers. Every calculation
 * entry point does nothing until IsInitialized is set at the end of Initialize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Controls.Helper;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Commands;
using DayOfWeek = System.DayOfWeek;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public class ZoneScheduleViewVM : ChildViewModel<SchedulingViewVM, C_WorkZones>
{
    /// <summary>
    /// These bounds feed IsInNightTimeBegin and IsInNightTimeEnd: a late span from 22:00 up to the
    /// last millisecond before midnight, and an early span from 0:00 to 5:00.
    /// </summary>
    private static readonly TimeSpan _N_BEGIN = TimeSpan.FromHours(22);

    /// <summary>
    /// Evaluates to 23:59:59.999, so a time of exactly 24:00 lies outside the late span.
    /// </summary>
    private static readonly TimeSpan _N_BEGIN_UPPER =
        TimeSpan.FromHours(24).Subtract(TimeSpan.FromMilliseconds(1));

    private static readonly TimeSpan _N_END = TimeSpan.FromHours(5);
    private static readonly TimeSpan _N_END_LOWER = TimeSpan.FromHours(0);

    public ZoneScheduleViewVM(SchedulingViewVM parent, C_WorkZones child) : base(parent,
        child)
    {
        // In design mode Initialize is skipped, so the commands, DayRows and settings stay null
        // and IsInitialized stays false.
        if (DesignTimeHelper.IsInRuntimeMode)
        {
            Initialize();
        }
    }

    /// <summary>
    /// A fresh array on each read, holding only the rows CalculateDayRows marked as counted.
    /// </summary>
    public IEnumerable<DayRowItem> CalculatedDayRows
    {
        get { return DayRows.Where(x => x.IsCalculated).ToArray(); }
    }

    public ObservableCollection<DayRowItem> DayRows { get; private set; }

    public ICommand DeleteCellContentCommand { get; private set; }

    /// <summary>
    /// Becomes true only after all rows exist, so calculation calls that arrive earlier are
    /// ignored.
    /// </summary>
    public bool IsInitialized { get; private set; }

    public bool IsNewTaxMode
    {
        get { return Parent.IsNewTaxMode; }
    }

    public ICommand PopulateValueCommand { get; private set; }

    public S_ZoneSchedules ZoneSchedule { get; private set; }

    public ZoneScheduleSettingsViewVM ZoneScheduleSettings { get; private set; }

    public void AcceptChanges()
    {
        // Settings are committed first, then every row.
        ZoneScheduleSettings.AcceptChanges();
        foreach (var dayRowItem in DayRows)
        {
            dayRowItem.AcceptChanges();
        }
    }

    public void Approve(DateTime approvalTime,
        int approvalToken)
    {
        // The approval is stamped on the zone schedule record before the settings view model
        // approves its own part.
        ZoneSchedule.H_ApprovalDate = approvalTime;
        ZoneSchedule.H_ApprovalTokenID = approvalToken;

        ZoneScheduleSettings.Approve();
    }

    public void ApproveAllSelected()
    {
        // Nothing is approved unless the parent allows it; the loop runs over a snapshot of
        // DayRows.
        if (Parent.CanApprove())
        {
            foreach (var item in DayRows.ToArray())
            {
                if (item.IsSelected && item.HasToBeApproved)
                {
                    item.Approve();
                }
            }
        }
    }

    /// <summary>
    /// Decides for each row whether it is crossed out by the week cycle, whether it is counted, its
    /// target hours and its marker text.
    /// </summary>
    private void CalculateDayRows()
    {
        if (IsInitialized)
        {
            // Only weekdays whose controller has a non-blank HoursTotal count as working days.
            var weekDayControllers = ZoneScheduleSettings.DayControllers.Values
                                                         .Where(x => !string.IsNullOrWhiteSpace(x.HoursTotal))
                                                         .ToList();

            var weekDayControllerDays =
                weekDayControllers
                    .Select(x => x.DayOfWeek)
                    .ToList();

            var taxType = ZoneScheduleSettings.SelectedEmployeeTaxType;

            var hasEqualZeroWorktimeMode = false;
            var actualBilling = ZoneScheduleSettings.SelectedActualBilling;
            var isActualBilling = actualBilling?.IsActualBilling == true;
            var isFlatCharge = taxType?.TaxType == "N";

            // Equal mode needs tax type "N", no actual billing and an identical HoursTotal string
            // on every working weekday; Mon–Fri all "8" turns it on, while Mon "8" with Tue "6"
            // leaves it off.
            if (isFlatCharge && !isActualBilling && weekDayControllers.Any())
            {
                var firstTotal = weekDayControllers[0].HoursTotal;
                hasEqualZeroWorktimeMode = weekDayControllers.All(x => x.HoursTotal == firstTotal);
            }

            var selectedEvenOdd = ZoneScheduleSettings.SelectedEvenOddItem;
            var selectedWeekCycle = ZoneScheduleSettings.SelectedWeekCycle;

            var calendarWeek = 0;
            if (selectedEvenOdd != null
                && selectedWeekCycle != null
                && selectedWeekCycle.TY_S_WeekCycleID == (int)WeekCycles.OnceInMonth)
            {
                // For a once-a-month cycle the first Monday whose week parity matches the selected one
                // fixes the only calendar week that counts. First throws if no such Monday is
                // among the rows.
                calendarWeek = DayRows.First(x => x.DayOfWeek == DayOfWeek.Monday
                                                  && x.IsCalendarWeekEven == selectedEvenOdd.IsEven)
                                      .CalendarWeek;
            }

            foreach (var dr in DayRows)
            {
                var isCrossedOut = false;
                if (selectedWeekCycle != null && selectedEvenOdd != null)
                {
                    switch ((WeekCycles)selectedWeekCycle.TY_S_WeekCycleID)
                    {
                        // A row is crossed out only when both a week cycle and a parity are
                        // selected; other cycle values cross out nothing.
                        case WeekCycles.TwoWeeks:
                            // Two-week cycle: every week whose parity differs from the selection is
                            // crossed out.
                            isCrossedOut = dr.IsCalendarWeekEven != selectedEvenOdd.IsEven;
                            break;
                        case WeekCycles.OnceInMonth:
                            isCrossedOut = dr.CalendarWeek != calendarWeek;
                            break;
                    }
                }

                // Crossed-out rows lose their target, both displays and their counted flag.
                if (isCrossedOut)
                {
                    dr.HoursTarget = null;
                    dr.HoursTargetDisplay = null;
                    dr.HoursPercentageDisplay = null;
                    dr.IsCalculated = false;
                }
                else
                {
                    // DayControllers must hold an entry for the weekday of every row that is not
                    // crossed out.
                    var weekDayController = ZoneScheduleSettings.DayControllers[dr.DayOfWeek];

                    // In equal mode hours are hidden, except on limited or discharged days, which
                    // still show hours but are not counted.
                    dr.ShowHours = !hasEqualZeroWorktimeMode;

                    if (weekDayControllerDays.Contains(dr.DayOfWeek))
                    {
                        if (dr.IsLimitedOrDischarged)
                        {
                            dr.ShowHours = true;
                            dr.IsCalculated = false;
                        }
                        else
                        {
                            dr.IsCalculated = true;
                        }

                        // Later assignments win: "x" in equal mode, "Sx" for weekend days in that
                        // mode, "Fx" for holidays, and a deviation whose ClearHoursTargetDisplay
                        // is set removes any marker.
                        var crossDisplay = (string)null;

                        if (hasEqualZeroWorktimeMode)
                        {
                            crossDisplay = "x";
                        }

                        if (hasEqualZeroWorktimeMode
                            && dr.DayOfWeek == DayOfWeek.Saturday
                            && (taxType == null || isFlatCharge))
                        {
                            crossDisplay = "Sx";
                        }

                        if (hasEqualZeroWorktimeMode
                            && dr.DayOfWeek == DayOfWeek.Sunday
                            && (taxType == null || isFlatCharge))
                        {
                            crossDisplay = "Sx";
                        }

                        if (dr.DayType == DayType.Holiday)
                        {
                            crossDisplay = "Fx";
                        }

                        if (dr.TY_S_HoursRealDeviationID.HasValue
                            && Parent.HoursRealDeviations[dr.TY_S_HoursRealDeviationID.Value].ClearHoursTargetDisplay)
                        {
                            crossDisplay = null;
                        }

                        if (dr.HoursTargetDisplay != crossDisplay)
                        {
                            dr.HoursTargetDisplay = crossDisplay;
                        }

                        // HoursTotal was formatted by OnWeekScheduleChanged, so this parse yields
                        // the rounded daily total.
                        var hoursTarget = PrimitiveConversions.GetDoubleFromString(weekDayController.HoursTotal);
                        if (dr.HoursTarget != hoursTarget)
                        {
                            dr.HoursTarget = hoursTarget;
                        }
                    }
                    else
                    {
                        // Weekdays without a total get no target, no marker and are not counted.
                        dr.HoursTargetDisplay = null;
                        dr.HoursTarget = null;
                        dr.IsCalculated = false;
                    }
                }

                // Lifted comparisons on null are false, so a row with neither a target nor a
                // substitute addition never shows this cross-out.
                dr.ShowLimitedOrDischargedCrossOut =
                    dr.IsLimitedOrDischarged && (dr.HoursTarget > 0 || dr.SubstituteAddition > 0);
            }
        }
    }

    /// <summary>
    /// Runs last in RefreshCalculations and sets each row's percentage marker from its weekday
    /// controller.
    /// </summary>
    private void CalculatePercentatages()
    {
        if (IsInitialized)
        {
            foreach (var dayRowItem in DayRows)
            {
                var weekDayController = ZoneScheduleSettings.DayControllers[dayRowItem.DayOfWeek];
                SetHoursPercentageDisplay(weekDayController, dayRowItem);
            }
        }
    }

    /// <summary>
    /// Manual advice takes precedence; otherwise the span from start to end is used, and both
    /// breaks are then subtracted with the result floored at zero. As a side effect the
    /// controller's IsOverNight flag is updated.
    /// </summary>
    private double? CalculateHoursTotalAndIsOverNight(WeekDayController weekDayController)
    {
        var isOverNight = false;

        var hours = (double?)PrimitiveConversions.GetFloatFromString(weekDayController.ManualAdvice);
        if (hours == null)
        {
            var workStart = PrimitiveConversions.Get24HTimeSpanFromString(weekDayController.WorkStart);
            var workEnd = PrimitiveConversions.Get24HTimeSpanFromString(weekDayController.WorkEnd);
            if (workStart != null && workEnd != null)
            {
                // A start later than the end wraps past midnight: 22:00 to 06:00 gives 24 − 22 + 6
                // = 8 hours, while equal start and end give 0, not 24.
                if (workStart.Value.TotalHours > workEnd.Value.TotalHours)
                {
                    hours = 24 - workStart.Value.TotalHours + workEnd.Value.TotalHours;
                }
                else
                {
                    hours = workEnd.Value.TotalHours - workStart.Value.TotalHours;
                }

                // Overnight when the start falls in the late or early span or the end does;
                // 17:00–22:00 is not overnight, 04:30–12:00 is.
                isOverNight = IsInNightTimeBegin(workStart.Value) || IsInNightTimeEnd(workEnd.Value);
            }
        }

        var workBreak = PrimitiveConversions.GetFloatFromString(weekDayController.WorkBreak);
        if (workBreak != null)
        {
            if (hours != null)
            {
                // For example 8 hours with a 0.5 break leaves 7.5; a break longer than the span
                // leaves 0.
                hours = Math.Max(0, hours.Value - workBreak.Value);
            }
        }

        var breakNight = PrimitiveConversions.GetFloatFromString(weekDayController.WorkBreakNight);
        if (breakNight != null)
        {
            if (hours != null)
            {
                hours = Math.Max(0, hours.Value - breakNight.Value);
            }
        }

        // On the manual advice path isOverNight stays false, so entering advice clears the flag.
        if (weekDayController.IsOverNight != isOverNight)
        {
            weekDayController.IsOverNight = isOverNight;
        }

        return hours;
    }

    private void DeleteCellContent(DataGridCellDeleteInfo contentInfo)
    {
        // Items that are not day rows are ignored.
        if (contentInfo.Item is DayRowItem dayRowItem)
        {
            dayRowItem.ClearColumn(contentInfo.Column);
        }
    }

    private void Initialize()
    {
        DeleteCellContentCommand = new DelegateCommand<DataGridCellDeleteInfo>(DeleteCellContent);
        PopulateValueCommand = new DelegateCommand<DataGridCellPopulateInfo>(PopulateValue);

        DayRows = new ObservableCollection<DayRowItem>();

        // The record is matched on both the work zone and the current month schedule.
        ZoneSchedule = Parent.MonthScheduleResult.S_ZoneSchedules.FirstOrDefault(x =>
            x.C_WorkZoneID == Child.C_WorkZoneID && x.S_MonthScheduleID == Parent.CurrentMonthSchedule.S_MonthScheduleID);

        var isNewScheduleCreation = false;
        if (ZoneSchedule == null)
        {
            // A missing record is created and added to the data context and to the loaded result,
            // so saving and later lookups both see it.
            ZoneSchedule = new S_ZoneSchedules
            {
                S_MonthSchedule = Parent.CurrentMonthSchedule,
                C_WorkZoneID = Child.C_WorkZoneID,
                H_Created = DateTime.Now,
                H_CreatedTokenID = Parent.CurrentUserToken,
                IsJumper = false
            };

            Parent.DataService.Context.S_ZoneSchedules.Add(ZoneSchedule);
            Parent.MonthScheduleResult.S_ZoneSchedules.Add(ZoneSchedule);

            isNewScheduleCreation = true;
        }

        // Built only once ZoneSchedule is set.
        ZoneScheduleSettings = new ZoneScheduleSettingsViewVM(this);

        var daySchedules = new List<S_DaySchedules>();
        if (!isNewScheduleCreation)
        {
            // A newly created schedule has no stored days, so every row then starts with a null
            // day schedule.
            daySchedules = Parent.MonthScheduleResult.S_DaySchedules
                                 .Where(x => x.S_ZoneScheduleID == ZoneSchedule.S_ZoneScheduleID)
                                 .ToList();
        }

        foreach (var day in Parent.Days)
        {
            S_DaySchedules daySchedule = null;

            if (!isNewScheduleCreation)
            {
                // A day without a stored schedule on that date also gets a null one.
                daySchedule = daySchedules.FirstOrDefault(x => x.Date == day.Day);
            }

            var dayRowItem = new DayRowItem(this, daySchedule, day);
            DayRows.Add(dayRowItem);
        }

        IsInitialized = true;
    }

    /// <summary>
    /// Includes exactly 22:00 but excludes 5:00, so a shift starting at 5:00 is not flagged by its
    /// start.
    /// </summary>
    private bool IsInNightTimeBegin(TimeSpan time)
    {
        return (time >= _N_BEGIN && time <= _N_BEGIN_UPPER)
               || (time >= _N_END_LOWER && time < _N_END);
    }

    /// <summary>
    /// Excludes exactly 22:00 but includes 5:00, so a shift ending at 22:00 is not flagged by its
    /// end.
    /// </summary>
    private bool IsInNightTimeEnd(TimeSpan time)
    {
        return (time > _N_BEGIN && time <= _N_BEGIN_UPPER)
               || (time >= _N_END_LOWER && time <= _N_END);
    }

    /// <summary>
    /// A row edit recomputes the whole weekday it belongs to and refreshes everything.
    /// </summary>
    public void OnDayRowItemChanged(DayRowItem dayRowItem)
    {
        if (IsInitialized)
        {
            var weekDayController = ZoneScheduleSettings.DayControllers[dayRowItem.DayOfWeek];
            OnWeekScheduleChanged(weekDayController);
        }
    }

    public void OnWeekScheduleChanged(WeekDayController weekDayController,
        bool refreshCalculations = true)
    {
        if (IsInitialized)
        {
            var hoursTotal = CalculateHoursTotalAndIsOverNight(weekDayController);
            if (hoursTotal != null)
            {
                // Rounded to two decimals away from zero and formatted with the UI culture; the
                // day rate is multiplied in decimal, e.g. 7.5 hours at 12.34 gives 92.55.
                hoursTotal = Math.Round(hoursTotal.Value, 2, MidpointRounding.AwayFromZero);
                weekDayController.HoursTotal = hoursTotal.Value.ToString(SharedLibrary.Constants.Globals.UICulture);

                if (ZoneScheduleSettings.HourlyRate != null)
                {
                    var dayRate = Math.Round((decimal)hoursTotal.Value * (decimal)ZoneScheduleSettings.HourlyRate.Value,
                        2, MidpointRounding.AwayFromZero);
                    weekDayController.DayRate = dayRate.ToString(SharedLibrary.Constants.Globals.UICulture);
                }
                else
                {
                    weekDayController.DayRate = null;
                }
            }
            else
            {
                // Without a computable total both texts are cleared, so that weekday drops out of
                // the working days.
                weekDayController.HoursTotal = null;
                weekDayController.DayRate = null;
            }

            // Passing false lets RecalculateAll update every weekday and refresh only once.
            if (refreshCalculations)
            {
                RefreshCalculations();
            }
        }
    }

    private void PopulateValue(DataGridCellPopulateInfo info)
    {
        // Runs only when source and target are both day rows; the target applies the full populate
        // info.
        if (info.SourceItem is DayRowItem sourceDayRowItem && info.TargetItem is DayRowItem targetDayRowItem)
        {
            targetDayRowItem.PopulateValue(info);
        }
    }

    public void RecalculateAll()
    {
        if (IsInitialized)
        {
            // Each weekday is recomputed without a refresh, then one refresh and the employee
            // validation follow.
            foreach (var weekDayController in ZoneScheduleSettings.DayControllers.Values)
            {
                OnWeekScheduleChanged(weekDayController, false);
            }

            RefreshCalculations();
            ZoneScheduleSettings.ValidateEmployee();
        }
    }

    private void RefreshCalculations()
    {
        // Row targets and counted flags are set before the settings sums and summaries run;
        // percentages come last.
        CalculateDayRows();

        ZoneScheduleSettings.Sums.CalculateAll();
        ZoneScheduleSettings.CalculateFlatCharge();
        ZoneScheduleSettings.CalculateCraftTypeSummary();
        ZoneScheduleSettings.CalculateVtSum();

        CalculatePercentatages();
    }

    public void RejectChanges()
    {
        // Mirrors AcceptChanges: settings first, then every row.
        ZoneScheduleSettings.RejectChanges();
        foreach (var dayRowItem in DayRows)
        {
            dayRowItem.RejectChanges();
        }
    }

    private void SetHoursPercentageDisplay(WeekDayController controller,
        DayRowItem dayRowItem)
    {
        // Rows with neither a target nor a substitute addition always end with no percentage
        // marker.
        if (dayRowItem.HoursTarget != null || dayRowItem.SubstituteAddition != null)
        {
            string newDisplay = null;

            // A holiday with a holiday-productive part or a Sunday with a Sunday addition shows
            // "80%" in new tax mode and "75%" otherwise; failing that, an overnight weekday with
            // an overnight night-addition part shows "NZ", else nothing.
            if ((dayRowItem.DayType == DayType.Holiday && dayRowItem.BillingParts.Any(x => x.WageType == WageType.HolidayProductive))
                || (dayRowItem.DayOfWeek == DayOfWeek.Sunday
                    && dayRowItem.BillingParts.Any(x => x.WageType == WageType.SundayAddition)))
            {
                newDisplay = IsNewTaxMode ? "80%" : "75%";
            }
            else if (controller.IsOverNight)
            {
                var nightBillingPart = dayRowItem.BillingParts
                                                 .FirstOrDefault(x => x.IsOverNight
                                                                      && x.WageType == WageType.NightAddition);

                if (nightBillingPart != null)
                {
                    newDisplay = "NZ";
                }
            }

            if (dayRowItem.HoursPercentageDisplay != newDisplay)
            {
                dayRowItem.HoursPercentageDisplay = newDisplay;
            }

            return;
        }

        dayRowItem.HoursPercentageDisplay = null;
    }
}
