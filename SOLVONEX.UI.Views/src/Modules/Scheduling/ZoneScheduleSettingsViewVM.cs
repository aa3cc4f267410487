using System;
using System.Collections.Generic;
using System.Linq;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

/// <summary>
/// Editable settings of one zone's month: employee, pay and cycle settings, the weekday plan and the
/// sums, flat charge, craft-type summary and VT sum computed from the day rows. Values are written to
/// the S_ZoneSchedules entity only in AcceptChanges.
/// </summary>
public class ZoneScheduleSettingsViewVM : ChildViewModel<ZoneScheduleViewVM, S_ZoneSchedules>
{
    private EmployeeItem _selectedEmployee;
    private EmployeeNumberItem _selectedEmployeeNumber;
    private TY_S_EmployeeTaxTypes _selectedEmployeeTaxType;
    private ActualBillingItem _selectedActualBilling;
    private TY_S_WeekCycles _selectedWeekCycle;
    private EvenOddItem _selectedEvenOddItem;
    private KeyObjectItem _selectedKeyObjectItem;
    private ExportSpecialWageTypeItem _selectedExportSpecialWageTypeItem;
    private DateTime? _limitationDate, _dischargeDate;
    private double? _hourlyRate, _hoursTarget, _leaveEntitlement, _leavePreviousYear, _leaveTaken;
    private int? _deviantCostUnit;
    private string _surveillance, _information, _notes, _notesDevisionManager;
    private bool? _isJumper;
    private bool _showFlatChargeWarning, _isLoading;
    private string _flatCharge, _craftTypeSummary, _sumVt, _employeeWarning, _timeConflicts;

    public ZoneScheduleSettingsViewVM(ZoneScheduleViewVM parent) : base(parent, parent.ZoneSchedule)
    {
        var weekSchedules = SchedulingVM.MonthScheduleResult.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == Child.S_ZoneScheduleID && Child.S_ZoneScheduleID > 0).ToList();
        DayControllers = Enum.GetValues<DayOfWeek>().ToDictionary(d => d, d => new WeekDayController(this, weekSchedules.FirstOrDefault(x => x.DayOfWeek == (short)d), d));
        // Indexed 0..6 in WeekRowType order; WeekDayController refreshes the rows by these indices.
        WeekRows = Enum.GetValues<WeekRowType>().Select(x => new WeekRowItem(this, x)).ToList();
        Sums = new ZoneScheduleSettingSums(this);

        DeleteCellContentCommand = new DelegateCommand<DataGridCellDeleteInfo>(x => (x.Item as WeekRowItem)?.ClearColumn((DayOfWeek)((x.Column + 1) % 7)));
        PopulateValueCommand = new DelegateCommand<DataGridCellPopulateInfo>(x => (x.TargetItem as WeekRowItem)?.PopulateValue(x));
        ShowScheduleSummaryCommand = new DelegateCommand(() => PublishDialog(new ShowScheduleSummaryDialogEvent(Parent)));
        ShowEmployeeMonthInfoCommand = new DelegateCommand(() => PublishDialog(new ShowEmployeeMonthInfoEvent(SchedulingVM.CurrentMonthSchedule!.Month, SchedulingVM.CurrentMonthSchedule.Year,
            SelectedEmployee!.Child.E_EmployeeID, SelectedEmployee.DisplayName, SelectedEmployee.Child.EmployeeNumber)), () => SelectedEmployee != null);

        RejectChanges();
        IsInitialized = true;
    }

    private SchedulingViewVM SchedulingVM => Parent.Parent;

    public Dictionary<DayOfWeek, WeekDayController> DayControllers { get; }
    public List<WeekRowItem> WeekRows { get; }
    public ZoneScheduleSettingSums Sums { get; }
    public IEnumerable<DayRowItem> DayRows => Parent.DayRows;
    public bool IsInitialized { get; private set; }

    public DelegateCommand<DataGridCellDeleteInfo> DeleteCellContentCommand { get; }
    public DelegateCommand<DataGridCellPopulateInfo> PopulateValueCommand { get; }
    public DelegateCommand ShowScheduleSummaryCommand { get; }
    public DelegateCommand ShowEmployeeMonthInfoCommand { get; }

    /// <summary>
    /// Choosing a name also picks the matching personnel number, and the other way round.
    /// </summary>
    public EmployeeItem SelectedEmployee
    {
        get => _selectedEmployee;
        set => SetProperty(ref _selectedEmployee, value, () =>
        {
            SelectedEmployeeNumber = SchedulingVM.FindEmployeeNumber(value?.Child.E_EmployeeID);
            ShowEmployeeMonthInfoCommand.RaiseCanExecuteChanged();
            Recalculate();
        });
    }

    public EmployeeNumberItem SelectedEmployeeNumber
    {
        get => _selectedEmployeeNumber;
        set => SetProperty(ref _selectedEmployeeNumber, value, () => SelectedEmployee = SchedulingVM.FindEmployee(value?.Child.E_EmployeeID));
    }

    public TY_S_EmployeeTaxTypes SelectedEmployeeTaxType { get => _selectedEmployeeTaxType; set => SetProperty(ref _selectedEmployeeTaxType, value, Recalculate); }
    public ActualBillingItem SelectedActualBilling { get => _selectedActualBilling; set => SetProperty(ref _selectedActualBilling, value, Recalculate); }
    public TY_S_WeekCycles SelectedWeekCycle { get => _selectedWeekCycle; set => SetProperty(ref _selectedWeekCycle, value, Recalculate); }
    public EvenOddItem SelectedEvenOddItem { get => _selectedEvenOddItem; set => SetProperty(ref _selectedEvenOddItem, value, Recalculate); }
    public KeyObjectItem SelectedKeyObjectItem { get => _selectedKeyObjectItem; set => SetProperty(ref _selectedKeyObjectItem, value, Recalculate); }
    public ExportSpecialWageTypeItem SelectedExportSpecialWageTypeItem { get => _selectedExportSpecialWageTypeItem; set => SetProperty(ref _selectedExportSpecialWageTypeItem, value); }
    public DateTime? LimitationDate { get => _limitationDate; set => SetProperty(ref _limitationDate, value, Recalculate); }
    public DateTime? DischargeDate { get => _dischargeDate; set => SetProperty(ref _dischargeDate, value, Recalculate); }
    public double? HourlyRate { get => _hourlyRate; set => SetProperty(ref _hourlyRate, value, Recalculate); }
    public double? HoursTarget { get => _hoursTarget; set => SetProperty(ref _hoursTarget, value); }
    public double? LeaveEntitlement { get => _leaveEntitlement; set => SetProperty(ref _leaveEntitlement, value); }
    public double? LeavePreviousYear { get => _leavePreviousYear; set => SetProperty(ref _leavePreviousYear, value); }
    public double? LeaveTaken { get => _leaveTaken; set => SetProperty(ref _leaveTaken, value); }
    public int? DeviantCostUnit { get => _deviantCostUnit; set => SetProperty(ref _deviantCostUnit, value); }
    public string Surveillance { get => _surveillance; set => SetProperty(ref _surveillance, value); }
    public string Information { get => _information; set => SetProperty(ref _information, value); }
    public string Notes { get => _notes; set => SetProperty(ref _notes, value); }
    public string NotesDevisionManager { get => _notesDevisionManager; set => SetProperty(ref _notesDevisionManager, value); }
    public bool? IsJumper { get => _isJumper; set => SetProperty(ref _isJumper, value, Recalculate); }

    public bool ShowFlatChargeWarning { get => _showFlatChargeWarning; set => SetProperty(ref _showFlatChargeWarning, value); }
    public string FlatCharge { get => _flatCharge; private set => SetProperty(ref _flatCharge, value); }
    public string CraftTypeSummary { get => _craftTypeSummary; private set => SetProperty(ref _craftTypeSummary, value); }
    public string SumVt { get => _sumVt; private set => SetProperty(ref _sumVt, value); }
    public string EmployeeWarning { get => _employeeWarning; private set => SetProperty(ref _employeeWarning, value); }
    public string TimeConflicts { get => _timeConflicts; private set => SetProperty(ref _timeConflicts, value); }

    /// <summary>
    /// Daily rate of the target hours, rounded to cents.
    /// </summary>
    public double? DailyRate => HourlyRate == null || HoursTarget == null ? null : (double)Calculations.Round((decimal)HoursTarget.Value * (decimal)HourlyRate.Value);

    public bool HasToBeApproved => SchedulingVM.CanApprove() &&
        (NeedsApproval(Child.H_LastUpdate, Child.H_LastUpdateTokenID, Child.H_ApprovalDate) ||
         DayControllers.Values.Any(x => x.Child != null && NeedsApproval(x.Child.H_LastUpdate, x.Child.H_LastUpdateTokenID, x.Child.H_ApprovalDate)));

    /// <summary>
    /// A change by another user that is at least a second newer than the last approval needs approval,
    /// the same rule as for the day rows.
    /// </summary>
    private bool NeedsApproval(DateTime? lastUpdate, int? lastUpdateToken, DateTime? approvalDate) =>
        lastUpdate.HasValue && lastUpdateToken.HasValue && lastUpdateToken != SchedulingVM.CurrentUserToken &&
        (!approvalDate.HasValue || (lastUpdate.Value - approvalDate.Value).TotalSeconds >= 1);

    private void PublishDialog(IShowUserDialogEvent e) => SchedulingVM.Aggregator.GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(e);

    private void Recalculate()
    {
        if (IsInitialized && !_isLoading)
            Parent.RecalculateAll();
    }

    /// <summary>
    /// The zone itself is stamped by ZoneScheduleViewVM.Approve; the weekday rows that need it are
    /// stamped here with the same user.
    /// </summary>
    public void Approve()
    {
        foreach (var controller in DayControllers.Values.Where(x => x.Child != null && NeedsApproval(x.Child.H_LastUpdate, x.Child.H_LastUpdateTokenID, x.Child.H_ApprovalDate)))
        {
            controller.Child.H_ApprovalDate = Child.H_ApprovalDate ?? DateTime.Now;
            controller.Child.H_ApprovalTokenID = Child.H_ApprovalTokenID ?? SchedulingVM.CurrentUserToken;
        }
        RaisePropertyChanged(nameof(HasToBeApproved));
    }

    /// <summary>
    /// Writes the edited values to the entity, stamping it only when one of them differs. The
    /// calculated figures (sums, flat charge, daily rate) are stored with their own stamp.
    /// </summary>
    public void AcceptChanges()
    {
        var z = Child;
        var employeeId = SelectedEmployee?.Child.E_EmployeeID;
        // Only "T" can be chosen; with nothing chosen a stored false stays as it is.
        var isActualBilling = SelectedActualBilling?.IsActualBilling ?? (z.IsActualBilling == true ? null : z.IsActualBilling);
        var changed = z.E_EmployeeID != employeeId || z.TY_S_EmployeeTaxTypeID != SelectedEmployeeTaxType?.TY_S_EmployeeTaxTypeID ||
            z.IsActualBilling != isActualBilling || z.TY_S_WeekCycleID != SelectedWeekCycle?.TY_S_WeekCycleID ||
            z.IsCycleEven != SelectedEvenOddItem?.IsEven || z.IsKeyObject != SelectedKeyObjectItem?.IsKeyObject ||
            z.TY_S_ExportSpecialWageTypeID != SelectedExportSpecialWageTypeItem?.Id ||
            z.LimitationDate != LimitationDate || z.DischargeDate != DischargeDate || z.HourlyRate != HourlyRate || z.HoursTarget != HoursTarget ||
            z.LeaveEntitlement != LeaveEntitlement || z.LeavePreviousYear != LeavePreviousYear || z.LeaveTaken != LeaveTaken ||
            z.DeviantCostUnit != DeviantCostUnit || z.Surveillance != Surveillance || z.Information != Information ||
            z.Notes != Notes || z.NotesDevisionManager != NotesDevisionManager || z.IsJumper != IsJumper;
        if (changed)
        {
            z.E_EmployeeID = employeeId;
            z.TY_S_EmployeeTaxTypeID = SelectedEmployeeTaxType?.TY_S_EmployeeTaxTypeID;
            z.IsActualBilling = isActualBilling;
            z.TY_S_WeekCycleID = SelectedWeekCycle?.TY_S_WeekCycleID;
            z.IsCycleEven = SelectedEvenOddItem?.IsEven;
            z.IsKeyObject = SelectedKeyObjectItem?.IsKeyObject;
            z.TY_S_ExportSpecialWageTypeID = SelectedExportSpecialWageTypeItem?.Id;
            z.LimitationDate = LimitationDate;
            z.DischargeDate = DischargeDate;
            z.HourlyRate = HourlyRate;
            z.HoursTarget = HoursTarget;
            z.LeaveEntitlement = LeaveEntitlement;
            z.LeavePreviousYear = LeavePreviousYear;
            z.LeaveTaken = LeaveTaken;
            z.DeviantCostUnit = DeviantCostUnit;
            z.Surveillance = Surveillance;
            z.Information = Information;
            z.Notes = Notes;
            z.NotesDevisionManager = NotesDevisionManager;
            z.IsJumper = IsJumper;
            z.H_LastUpdate = DateTime.Now;
            z.H_LastUpdateTokenID = SchedulingVM.CurrentUserToken;
        }

        // The Calc columns hold the displayed sums under the sum type's name ("Calc" + Name).
        var calcChanged = false;
        string Calc(string stored, string value)
        {
            calcChanged |= stored != value;
            return value;
        }
        z.CalcDailyRate = Calc(z.CalcDailyRate, PrimitiveConversions.GetStringFromDouble(DailyRate));
        z.CalcFlatCharge = Calc(z.CalcFlatCharge, FlatCharge);
        z.CalcHours = Calc(z.CalcHours, Sums.Hours);
        z.CalcNightAddition = Calc(z.CalcNightAddition, Sums.NightAddition);
        z.CalcNightAdditionWithTax = Calc(z.CalcNightAdditionWithTax, Sums.NightAdditionWithTax);
        z.CalcSundayAddition = Calc(z.CalcSundayAddition, Sums.SundayAddition);
        z.CalcAdditionDay = Calc(z.CalcAdditionDay, Sums.AdditionDay);
        z.CalcAdditionNight = Calc(z.CalcAdditionNight, Sums.AdditionNight);
        z.CalcAdditionNightWithTax = Calc(z.CalcAdditionNightWithTax, Sums.AdditionNightWithTax);
        z.CalcAdditionSunday = Calc(z.CalcAdditionSunday, Sums.AdditionSunday);
        z.CalcLeave = Calc(z.CalcLeave, Sums.Leave);
        z.CalcLeaveAdditional = Calc(z.CalcLeaveAdditional, Sums.LeaveAdditional);
        z.CalcLeaveCompensation = Calc(z.CalcLeaveCompensation, Sums.LeaveCompensation);
        z.CalcLeavePreviousYear = Calc(z.CalcLeavePreviousYear, Sums.LeavePreviousYear);
        z.CalcDiseased = Calc(z.CalcDiseased, Sums.Diseased);
        z.CalcHoliday = Calc(z.CalcHoliday, Sums.Holiday);
        z.CalcWorkProhibition = Calc(z.CalcWorkProhibition, Sums.WorkProhibition);
        z.CalcHolidayProductive = Calc(z.CalcHolidayProductive, Sums.HolidayProductive);
        if (calcChanged)
            z.CalcUpdated = DateTime.Now;

        foreach (var controller in DayControllers.Values)
            controller.AcceptChanges();
    }

    /// <summary>
    /// Loads every value from the entity again; one recalculation follows instead of one per value.
    /// </summary>
    public void RejectChanges()
    {
        var z = Child;
        var vm = SchedulingVM;
        _isLoading = true;
        try
        {
            SelectedEmployee = vm.FindEmployee(z.E_EmployeeID);
            SelectedEmployeeTaxType = vm.EmployeeTaxTypes.FirstOrDefault(x => x.TY_S_EmployeeTaxTypeID == z.TY_S_EmployeeTaxTypeID);
            SelectedActualBilling = vm.ActualBillings.FirstOrDefault(x => x.IsActualBilling == z.IsActualBilling);
            SelectedWeekCycle = vm.WeekCycles.FirstOrDefault(x => x.TY_S_WeekCycleID == z.TY_S_WeekCycleID);
            SelectedEvenOddItem = vm.EvenOddItems.FirstOrDefault(x => x.IsEven == z.IsCycleEven);
            SelectedKeyObjectItem = vm.KeyObjectItems.FirstOrDefault(x => x.IsKeyObject == z.IsKeyObject);
            SelectedExportSpecialWageTypeItem = vm.ExportSpecialWageTypeItems.FirstOrDefault(x => x.Id == z.TY_S_ExportSpecialWageTypeID);
            LimitationDate = z.LimitationDate;
            DischargeDate = z.DischargeDate;
            HourlyRate = z.HourlyRate;
            HoursTarget = z.HoursTarget;
            LeaveEntitlement = z.LeaveEntitlement;
            LeavePreviousYear = z.LeavePreviousYear;
            LeaveTaken = z.LeaveTaken;
            DeviantCostUnit = z.DeviantCostUnit;
            Surveillance = z.Surveillance;
            Information = z.Information;
            Notes = z.Notes;
            NotesDevisionManager = z.NotesDevisionManager;
            IsJumper = z.IsJumper;
            foreach (var controller in DayControllers.Values)
                controller.RejectChanges();
        }
        finally
        {
            _isLoading = false;
        }
        Recalculate();
    }

    /// <summary>
    /// Warns when the assigned employee is not valid in this month (inactive, without personnel
    /// number, discharged or limited before it, or starting after it).
    /// </summary>
    public void ValidateEmployee()
    {
        var month = SchedulingVM.CurrentMonthSchedule;
        EmployeeWarning = SelectedEmployee != null && month != null && !SelectedEmployee.Child.IsEmployeeValidInMonth(month.Year, month.Month)
            ? $"{SelectedEmployee.DisplayName} ist im {new DateTime(month.Year, month.Month, 1):MMMM yyyy} nicht gültig!"
            : null;
    }

    /// <summary>
    /// Flat charge ("Pauschale") of tax type N. With actual billing or a once-a-month cycle it is the
    /// day rate of every calculated day; otherwise the weekday plan is projected with 4.35 weeks a
    /// month (half of it for alternating weeks), less the days after the end of employment. Days that
    /// are deducted from the flat charge, negative additions and paid holiday additions are taken off.
    /// </summary>
    public void CalculateFlatCharge()
    {
        var isTaxTypeN = SelectedEmployeeTaxType?.TaxType == "N";
        var isActualBilling = SelectedActualBilling?.IsActualBilling == true;
        if (HourlyRate == null || !isTaxTypeN)
        {
            FlatCharge = null;
            return;
        }

        var hourlyRate = (decimal)HourlyRate.Value;
        decimal GetDayRate(double hours) => isActualBilling ? (decimal)hours * hourlyRate : Calculations.Round((decimal)hours * hourlyRate);
        var calculatedDayRows = Parent.DayRows.Where(x => x.IsCalculated).ToList();

        var targetRows = Parent.DayRows.Where(x => x.HoursTarget != null).ToList();
        if (targetRows.Any() && targetRows.All(x => !x.IsCalculated || x.ShouldBeSubstractedFromFlatCharge()))
        {
            FlatCharge = $"{0m:c}";
            return;
        }

        decimal value = 0;
        if (isActualBilling || SelectedWeekCycle?.TY_S_WeekCycleID == (short)WeekCycles.OnceInMonth)
        {
            value = calculatedDayRows.Where(x => x.HoursTarget != null).Sum(x => GetDayRate(x.HoursTarget!.Value));
        }
        else
        {
            var weeks = SelectedWeekCycle?.TY_S_WeekCycleID == (short)WeekCycles.TwoWeeks ? .5m * 4.35m : 4.35m;
            // The earlier of discharge and limitation date ends the work in this month.
            var end = DischargeDate.HasValue && LimitationDate.HasValue
                ? (DischargeDate < LimitationDate ? DischargeDate : LimitationDate)
                : DischargeDate ?? LimitationDate;
            foreach (var controller in DayControllers.Values)
            {
                var hours = PrimitiveConversions.GetDoubleFromString(controller.HoursTotal);
                if (hours == null)
                    continue;
                var monthlyDailyRate = Calculations.Round((decimal)hours.Value * hourlyRate);
                value += monthlyDailyRate * weeks;
                if (end != null)
                    value -= monthlyDailyRate * Parent.DayRows.Count(x => x.HasHoursTarget && x.DayOfWeek == controller.DayOfWeek && x.Day.Day > end.Value);
            }
        }

        foreach (var dr in calculatedDayRows.Where(x => x.HoursTarget > 0))
        {
            if (dr.ShouldBeSubstractedFromFlatCharge())
                value -= GetDayRate(dr.HoursTarget!.Value);
            else if (dr.SubstituteAddition < 0)
                value -= GetDayRate(Math.Abs(Math.Max(dr.SubstituteAddition.Value, dr.HoursTarget!.Value * -1)));
            // Extra hours on a holiday reduce the charge, at most by the day's target, unless the day
            // is marked as worked ("P").
            else if (dr.DayType == DayType.Holiday && dr.SubstituteAddition > 0 && dr.SelectedHoursRealItem != null && dr.SelectedHoursRealItem.Child.ShortName != "P")
                value -= Math.Min(GetDayRate(dr.HoursTarget!.Value), GetDayRate(dr.SubstituteAddition!.Value));
        }

        FlatCharge = $"{Math.Max(Calculations.Round(value), 0):c}";
    }

    /// <summary>
    /// Hours of the extra work details per craft type up to the end of employment, e.g. "EL 3,5h | MA 12h".
    /// </summary>
    public void CalculateCraftTypeSummary()
    {
        var craftTypes = SchedulingVM.DataService.DataRepository.S_CraftTypes;
        var hours = Parent.DayRows.TakeWhile(x => !x.IsLimitedOrDischarged)
            .Where(x => !x.DoNotCountAdditionDetailItems)
            .SelectMany(x => x.AdditionDetailItems)
            .Where(x => x.S_CraftTypeID != null && craftTypes.ContainsKey(x.S_CraftTypeID.Value) && PrimitiveConversions.GetDoubleFromString(x.HoursTotal) != null)
            .GroupBy(x => craftTypes[x.S_CraftTypeID!.Value].ShortName)
            .OrderBy(x => x.Key)
            .Select(x => $"{x.Key} {Calculations.Round(x.Sum(y => (decimal)PrimitiveConversions.GetDoubleFromString(y.HoursTotal)!.Value))}h");
        CraftTypeSummary = string.Join(" | ", hours);
    }

    /// <summary>
    /// Sum of the positive additions with a VT reason up to the end of employment. Days paid as a
    /// public holiday count only when marked as worked ("P").
    /// </summary>
    public void CalculateVtSum()
    {
        var result = Parent.DayRows.TakeWhile(x => !x.IsLimitedOrDischarged)
            .Where(x => !x.PublicHolidayWageIsGranted || x.SelectedHoursRealItem?.Child.ShortName == "P")
            .Where(x => x.SubstituteAddition > 0 && !string.IsNullOrWhiteSpace(x.SubstituteReason) && DayRowItem.VT_REGEX.IsMatch(x.SubstituteReason))
            .Sum(x => x.SubstituteAddition!.Value);
        SumVt = result > 0 ? $"{Calculations.Round(result)}" : "";
    }

    /// <summary>
    /// Lists the days on which the employee's planned shift and extra work times overlap, here or in
    /// another zone of this object with the same employee.
    /// </summary>
    public void CheckTimeConflicts()
    {
        IEnumerable<(string Label, DateTime From, DateTime To)> Ranges(ZoneScheduleViewVM zone, DayRowItem row)
        {
            var controller = zone.ZoneScheduleSettings.DayControllers[row.DayOfWeek];
            if (row.IsCalculated && row.HoursTarget > 0 && string.IsNullOrWhiteSpace(controller.ManualAdvice))
                yield return Range(zone, row, controller.WorkStart, controller.WorkEnd);
            foreach (var detail in row.AdditionDetailItems)
                yield return Range(zone, row, detail.BeginTime, detail.EndTime);
        }
        (string, DateTime, DateTime) Range(ZoneScheduleViewVM zone, DayRowItem row, string begin, string end)
        {
            var from = PrimitiveConversions.Get24HTimeSpanFromString(begin);
            var to = PrimitiveConversions.Get24HTimeSpanFromString(end);
            if (from == null || to == null || from == to)
                return (null, default, default);
            var day = row.Day.Day.Date;
            return ($"R{zone.Child.Number} {begin}-{end}", day + from.Value, day + to.Value + (to < from ? TimeSpan.FromDays(1) : TimeSpan.Zero));
        }

        var zones = SchedulingVM.ZoneSchedules.Where(x => x == Parent || (SelectedEmployee != null && x.ZoneScheduleSettings.SelectedEmployee == SelectedEmployee)).ToList();
        var conflicts = new List<string>();
        foreach (var row in Parent.DayRows.Where(x => !x.IsLimitedOrDischarged))
        {
            var ranges = zones.SelectMany(z => Ranges(z, z.DayRows.First(x => x.Day == row.Day))).Where(x => x.Label != null).OrderBy(x => x.From).ToList();
            for (var i = 1; i < ranges.Count; i++)
            {
                var previous = ranges.Take(i).MaxBy(x => x.To);
                if (ranges[i].From < previous.To)
                    conflicts.Add($"{row.Day.Day:dd.MM.}: {previous.Label} / {ranges[i].Label}");
            }
        }
        TimeConflicts = conflicts.Any() ? "Zeitüberschneidungen:\r\n" + string.Join("\r\n", conflicts) : null;
    }
}
