using Newtonsoft.Json;
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

/// <summary>
/// Read-only counterpart of ZoneScheduleViewVM: one work zone's month for printing, with its day
/// rows, settings and sums computed from the stored schedule as the scheduling view computes them.
/// </summary>
public class ZoneScheduleItem : BindableBase
{
    public ZoneScheduleItem(IZoneScheduleParent parent, S_ZoneSchedules zoneSchedule, C_WorkZones workZone)
    {
        Parent = parent;
        ZoneSchedule = zoneSchedule;
        ZoneNumber = workZone.Number;
        ZoneScheduleSettings = new ZoneScheduleSettingsItem(this);
    }

    public List<DayRowItem> DayRows { get; private set; } = [];

    /// <summary>
    /// A zone without an employee, which is printed only with PrintEmptyWorkZones.
    /// </summary>
    public bool IsEmpty => ZoneSchedule.E_EmployeeID == null;

    public bool IsNewTaxMode => Parent.CurrentMonthSchedule.BeginTime >= SchedulingViewVM.NewTaxModeDay;

    public IZoneScheduleParent Parent { get; }

    public S_ZoneSchedules ZoneSchedule { get; }

    public ZoneScheduleSettingsItem ZoneScheduleSettings { get; }

    public string ZoneNumber { get; }

    /// <summary>
    /// Sums, flat charge, craft types and VT sum, then the percentage labels, which read the billing
    /// parts the sums produce (ZoneScheduleViewVM.RefreshCalculations).
    /// </summary>
    public void Calculate()
    {
        ZoneScheduleSettings.Sums.CalculateAll();
        ZoneScheduleSettings.CalculateFlatCharge();
        ZoneScheduleSettings.CalculateCraftTypeSummary();
        ZoneScheduleSettings.CalculateVtSum();

        foreach (var dr in DayRows)
        {
            // Holiday or Sunday billing goes before the night label; a row with neither a target
            // nor a substitute addition has none.
            dr.HoursPercentageDisplay = dr.HoursTarget == null && dr.SubstituteAddition == null ? null
                : dr.DayType == DayType.Holiday && dr.BillingParts.Any(x => x.WageType == WageType.HolidayProductive)
                  || dr.DayOfWeek == DayOfWeek.Sunday && dr.BillingParts.Any(x => x.WageType == WageType.SundayAddition) ? IsNewTaxMode ? "80%" : "75%"
                : ZoneScheduleSettings.DayControllers[dr.DayOfWeek].IsOverNight && dr.BillingParts.Any(x => x.IsOverNight && x.WageType == WageType.NightAddition) ? "NZ"
                : null;
        }
    }

    /// <summary>
    /// One row per day of the month with the day's stored schedule, then the weekday plan as
    /// ZoneScheduleViewVM.CalculateDayRows applies it: days in weeks the cycle skips lose their
    /// target, and the labels "x", "Sx" and "Fx" are set in order of priority.
    /// </summary>
    public void CalculateDayRows()
    {
        var daySchedules = Parent.MonthScheduleResult.S_DaySchedules.Where(x => x.S_ZoneScheduleID == ZoneSchedule.S_ZoneScheduleID).ToList();
        DayRows = Parent.Days.Select(day => new DayRowItem(this, daySchedules.FirstOrDefault(x => x.Date == day.Day), day)).ToList();

        var controllers = ZoneScheduleSettings.DayControllers.Values.Where(x => x.HoursTotal != null).ToList();
        var taxType = ZoneSchedule.TY_S_EmployeeTaxTypeID.HasValue ? Parent.DataRepository.TY_S_EmployeeTaxTypes[ZoneSchedule.TY_S_EmployeeTaxTypeID.Value] : null;
        // Flat charge without actual billing, where every planned weekday has the same total, shows
        // only crosses instead of hours.
        var hasEqualZeroWorktimeMode = taxType?.TaxType == "N" && ZoneSchedule.IsActualBilling != true && controllers.Any() && controllers.All(x => x.HoursTotal == controllers[0].HoursTotal);
        var evenOdd = ZoneSchedule.IsCycleEven;
        var weekCycle = ZoneSchedule.TY_S_WeekCycleID;
        var calendarWeek = evenOdd != null && weekCycle == (short)WeekCycles.OnceInMonth
            ? DayRows.First(x => x.DayOfWeek == DayOfWeek.Monday && x.IsCalendarWeekEven == evenOdd).CalendarWeek
            : 0;

        foreach (var dr in DayRows)
        {
            var controller = ZoneScheduleSettings.DayControllers[dr.DayOfWeek];
            if (evenOdd != null && (weekCycle == (short)WeekCycles.TwoWeeks && dr.IsCalendarWeekEven != evenOdd || weekCycle == (short)WeekCycles.OnceInMonth && dr.CalendarWeek != calendarWeek))
            {
                dr.HoursTarget = null;
                dr.HoursTargetDisplay = null;
                dr.HoursPercentageDisplay = null;
                dr.IsCalculated = false;
            }
            else if (controller.HoursTotal != null)
            {
                dr.ShowHours = !hasEqualZeroWorktimeMode || dr.IsLimitedOrDischarged;
                dr.IsCalculated = !dr.IsLimitedOrDischarged;
                var crossDisplay = hasEqualZeroWorktimeMode ? dr.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? "Sx" : "x" : null;
                if (dr.DayType == DayType.Holiday)
                    crossDisplay = "Fx";
                if (dr.SelectedHoursRealDeviation?.ClearHoursTargetDisplay == true)
                    crossDisplay = null;
                dr.HoursTargetDisplay = crossDisplay;
                dr.HoursTarget = controller.HoursTotal;
            }
            else
            {
                dr.ShowHours = !hasEqualZeroWorktimeMode;
                dr.HoursTargetDisplay = null;
                dr.HoursTarget = null;
                dr.IsCalculated = false;
            }

            dr.ShowLimitedOrDischargedCrossOut = dr.IsLimitedOrDischarged && (dr.HoursTarget > 0 || dr.SubstituteAddition > 0);
        }
    }

    /// <summary>
    /// Writes the month's sums into the Calc columns of the zone schedule (CalcHours from Sums.Hours
    /// and so on, with the daily rate and flat charge); with refreshBilling also the zone's bill,
    /// its billing parts as JSON.
    /// </summary>
    public void PersistBillingInfo(bool refreshBilling)
    {
        foreach (var calc in typeof(S_ZoneSchedules).GetProperties().Where(x => x.Name.StartsWith("Calc") && x.PropertyType == typeof(string)))
            calc.SetValue(ZoneSchedule, typeof(ZoneScheduleSumsItem).GetProperty(calc.Name[4..])?.GetValue(ZoneScheduleSettings.Sums));
        ZoneSchedule.CalcDailyRate = ZoneScheduleSettings.DailyRate?.ToString();
        ZoneSchedule.CalcFlatCharge = ZoneScheduleSettings.FlatCharge;
        Parent.DataService.SchedulingRepository.UpdateScheduleCalulations(ZoneSchedule);

        if (refreshBilling)
        {
            var parts = DayRows.SelectMany(x => x.BillingParts).Select(x => new { x.RelatedDay, x.TimeFrom, x.TimeTo, x.Hours, x.HoursBreakIncluded, x.WageType, x.IsAdditional, x.IsOverNight, x.IsNightAdditionWithTax });
            Parent.DataService.SchedulingRepository.UpdateScheduleBill(new S_ZoneScheduleBills { S_ZoneScheduleID = ZoneSchedule.S_ZoneScheduleID, BillData = JsonConvert.SerializeObject(parts), H_Created = DateTime.Now });
        }
    }
}
