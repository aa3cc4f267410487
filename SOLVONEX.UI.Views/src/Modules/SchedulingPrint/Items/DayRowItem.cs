/*
 * Models one day row of a zone schedule for printing. It wraps a DayItem and, if one exists, its
 * stored S_DaySchedules, and exposes display strings for both. It also splits the day's hours into
 * BillingPartItem entries by wage type. CalculateBillingParts drives that split: GetBillingParts
 * cuts clock ranges into day and night windows, CheckIfPublicHolidayWageIsGranted checks
 * neighbouring workdays through FindDayBefore and FindDayAfter, and GetAdditionBillingParts
 * appends parts for the substitute addition. HoursTarget must be set on this row, and on the
 * sibling rows in Parent.DayRows, before CalculateBillingParts runs, because the neighbour search
 * reads the siblings' HoursTarget. ShouldBeSubstractedFromFlatCharge reads the BillingParts that
 * this calculation leaves behind.
 */
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using Prism.Mvvm;
using System.Text.RegularExpressions;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

/// <summary>
/// Parent is the zone schedule that owns this row, and Parent.Parent is the month-level object
/// holding the data repository, the month schedule data and the federal state; most lookups below
/// go through these two levels.
/// </summary>
public class DayRowItem : BindableBase
{
    public short CalendarWeek => Day.CalendarWeek;

    public DayOfWeek DayOfWeek => Day.DayOfWeek;

    public DayType DayType => Day.DayType;

    public bool HasHoursTarget => HoursTarget != null;

    public bool HasSchedule => DaySchedule != null;

    /// <summary>
    /// Empty when no deviation is selected; otherwise the deviation's short name.
    /// </summary>
    public string HoursRealDisplay => SelectedHoursRealDeviation == null ? "" : SelectedHoursRealDeviation.ShortName;

    /// <summary>
    /// A reason that is null or only whitespace becomes an empty string, so the print never shows
    /// blank padding.
    /// </summary>
    public string HoursReason => HasSchedule && !string.IsNullOrWhiteSpace(DaySchedule!.HoursReason) ? DaySchedule.HoursReason!.ToString() : "";

    public bool IsCalendarWeekEven => Day.IsCalendarWeekEven;

    /// <summary>
    /// Resolves the deviation record from the repository by the ID on the day schedule; null when
    /// there is no schedule or no deviation ID.
    /// </summary>
    public TY_S_HoursRealDeviations? SelectedHoursRealDeviation => TY_S_HoursRealDeviationID != null ? Parent.Parent.DataRepository.TY_S_HoursRealDeviations[TY_S_HoursRealDeviationID.Value] : null;

    public double? SubstituteAddition => HasSchedule ? DaySchedule!.SubstituteAddition : null;

    /// <summary>
    /// Formats with the invariant culture, so 1.5 always prints as "1.5" whatever the UI culture;
    /// empty when there is no schedule or no addition.
    /// </summary>
    public string SubstituteAdditionDisplay => HasSchedule && DaySchedule!.SubstituteAddition.HasValue ? DaySchedule!.SubstituteAddition.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "";

    public string SubstituteReason => HasSchedule && !string.IsNullOrWhiteSpace(DaySchedule!.SubstituteReason) ? DaySchedule.SubstituteReason!.ToString() : "";

    /// <summary>
    /// Read from the stored day schedule; rows without a schedule report null, which the neighbour
    /// search copies as "no deviation".
    /// </summary>
    public short? TY_S_HoursRealDeviationID => HasSchedule ? DaySchedule!.TY_S_HoursRealDeviationID : null;

    /// <summary>
    /// Parent and DaySchedule must be assigned before Initialize runs, because Initialize reads
    /// Parent.Parent.MonthScheduleResult and DaySchedule's ID.
    /// </summary>
    public DayRowItem(ZoneScheduleItem parent, S_DaySchedules? daySchedule, DayItem day)
    {
        Parent = parent;
        DaySchedule = daySchedule;
        Day = day;
        Initialize();
    }

    /// <summary>
    /// Filled by Initialize with the addition details that belong to DaySchedule, or with an empty
    /// list when there is no schedule; CustomWorkTimeDisplay and GetAdditionBillingParts enumerate
    /// it, so it must not be set to null.
    /// </summary>
    public IList<S_DayAdditionDetails>? AdditionDetailItems { get; set; }

    /// <summary>
    /// Created empty in Initialize and cleared and rebuilt by each CalculateBillingParts call.
    /// </summary>
    public List<BillingPartItem> BillingParts { get; private set; }

    /// <summary>
    /// Joins one segment per addition detail with " | ". A segment holds the craft short name, the
    /// hours with "h", and the time range when both times exist. For example, craft "R" with 3
    /// hours from 08:00 to 11:00 gives "R 3h (08:00:00 - 11:00:00)".
    /// </summary>
    public string CustomWorkTimeDisplay
    {
        get
        {
            var result = string.Empty;

            foreach (S_DayAdditionDetails item in AdditionDetailItems!)
            {
                // The separator goes in before every item after the first non-empty one, so no
                // separator ever leads the string.
                if (!string.IsNullOrWhiteSpace(result)) { result += " | "; }

                var isCraftTypeSelected = item.S_CraftTypeID.HasValue;

                if (isCraftTypeSelected) result += Parent.Parent.DataRepository.S_CraftTypes[item.S_CraftTypeID!.Value].ShortName;

                if (item.HoursTotal > 0)
                {
                    // The space appears only when a craft name comes before the hours.
                    result += (isCraftTypeSelected ? " " : "") + item.HoursTotal + "h";
                }

                // A range is shown only when both times are set; a half-filled range is left out.
                if (item.BeginTime.HasValue && item.EndTime.HasValue)
                {
                    result += $" ({item.BeginTime} - {item.EndTime})";
                }
            }

            return result;
        }
    }

    public DayItem Day { get; }

    public S_DaySchedules? DaySchedule { get; }

    /// <summary>
    /// Reset to false at the start of GetAdditionBillingParts and set to true only when the
    /// unplanned-jumper case books the whole addition as one part.
    /// </summary>
    public bool DoNotCountAdditionDetailItems { get; set; } = false;

    /// <summary>
    /// Uses HoursTargetDisplay whenever it has text. Only when ShowHours is set and that text is
    /// blank is HoursTarget formatted instead; otherwise HoursTargetDisplay is returned as it is,
    /// even when blank.
    /// </summary>
    public string HoursDisplay => ShowHours && string.IsNullOrWhiteSpace(HoursTargetDisplay) ? PrimitiveConversions.GetStringFromDouble(HoursTarget) : HoursTargetDisplay;

    public string? HoursPercentageDisplay { get; set; }

    public double? HoursTarget { get; set; }

    public string? HoursTargetDisplay { get; set; }

    public bool IsCalculated { get; set; }

    /// <summary>
    /// True when the day falls strictly after the date part of the limitation or discharge date;
    /// the limitation or discharge day itself still counts as active. &amp;&amp; binds tighter than
    /// ||, so each date is tested with its own HasValue guard.
    /// </summary>
    public bool IsLimitedOrDischarged =>
        Parent.ZoneScheduleSettings.LimitationDate.HasValue && Day.Day > Parent.ZoneScheduleSettings.LimitationDate.Value.Date ||
        Parent.ZoneScheduleSettings.DischargeDate.HasValue && Day.Day > Parent.ZoneScheduleSettings.DischargeDate.Value.Date;

    public ZoneScheduleItem Parent { get; }

    public bool PublicHolidayWageIsGranted { get; set; }

    public bool ShowHours { get; set; }

    public bool ShowLimitedOrDischargedCrossOut { get; set; }

    /// <summary>
    /// Rebuilds BillingParts for this row. Planned hours are split into clock windows and the break
    /// is deducted from them, or one untimed part is booked instead. Each part then gets its day
    /// type and wage type. Substitute-addition parts are appended, and every part is rounded and
    /// its night-tax flag adjusted. DayControllers must contain an entry for this weekday.
    /// </summary>
    public void CalculateBillingParts()
    {
        var relatedDay = Day.Day;
        // HolidayUnproductive here means "classify each part on its own" in the loop below; only
        // the public-holiday neighbour check can replace it with another type that then applies to
        // every part.
        WageType wageType = WageType.HolidayUnproductive;
        // The weekday's day controller supplies the work start and end, the breaks and
        // ManualAdvice for the planned hours.
        DayControllerItem dayController = Parent.ZoneScheduleSettings.DayControllers[DayOfWeek];
        int objectId = Parent.Parent.Object.C_ObjectID;
        short federalStateId = Parent.Parent.CurrentFederalStateID;
        // Cleared first so repeated calls replace earlier results instead of appending to them.
        BillingParts.Clear();

        // When set, the day is booked as one untimed part instead of being split by clock time.
        bool alwaysUnproductive = false;

        if (DayType == DayType.PublicHoliday)
        {
            // Also sets PublicHolidayWageIsGranted as a side effect; a neighbouring day's wage
            // type may come back here.
            wageType = CheckIfPublicHolidayWageIsGranted();

            // An own deviation of wage type HolidayProductive keeps the clock-time split on a
            // public holiday; any other case sets alwaysUnproductive.
            if (SelectedHoursRealDeviation != null && SelectedHoursRealDeviation.TY_S_WageTypeID == (short)WageType.HolidayProductive)
            {
                // Wenn bei Tag das Feld HolidayProductive belegt ist, soll dieses auch Berücksichtigung finden.
            }
            else
            {
                alwaysUnproductive = true;
            }
        }
        // Without HoursTarget no planned parts are created, and only addition parts can follow
        // further down.
        if (HoursTarget.HasValue)
        {
            // The clock-time split needs a controller without ManualAdvice and a day that isn't
            // forced to a single part.
            if (dayController.ManualAdvice == null && !alwaysUnproductive)
            {
                // The hours come from the controller's WorkStart and WorkEnd, not from
                // HoursTarget; GetBillingParts returns nothing if either time is missing.
                BillingParts.AddRange(GetBillingParts(relatedDay, dayController.WorkStart, dayController.WorkEnd, false));

                // The day break is taken from the non-night parts in list order until it is used
                // up. For example, work from 04:00 to 13:00 gives a night part 04:00-05:00 of 1h
                // and a day part 05:00-13:00 of 8h; a 0.5h break turns the day part into 7.5h with
                // HoursBreakIncluded 0.5.
                if (dayController.WorkBreak.HasValue)
                {
                    var workBreakForDifferentiation = dayController.WorkBreak.Value;

                    foreach (BillingPartItem? part in BillingParts.Where(x => !x.IsOverNight))
                    {
                        // Math.Min caps the deduction at the part's hours, so a part never goes
                        // negative and the rest of the break moves on to the next part.
                        part.HoursBreakIncluded += Math.Min(workBreakForDifferentiation, part.Hours);
                        part.Hours -= part.HoursBreakIncluded;

                        workBreakForDifferentiation -= part.HoursBreakIncluded;

                        // Stops once the whole break has been deducted, so later parts keep their
                        // full hours.
                        if (workBreakForDifferentiation <= 0) { break; }
                    }
                }

                // The night break works the same way but only on the overnight parts.
                if (dayController.WorkBreakNight.HasValue)
                {
                    var workBreakForDifferentiation = dayController.WorkBreakNight.Value;

                    foreach (BillingPartItem? part in BillingParts.Where(x => x.IsOverNight))
                    {
                        part.HoursBreakIncluded += Math.Min(workBreakForDifferentiation, part.Hours);
                        part.Hours -= part.HoursBreakIncluded;

                        workBreakForDifferentiation -= part.HoursBreakIncluded;

                        if (workBreakForDifferentiation <= 0) { break; }
                    }
                }
            }
            else
            {
                // ManualAdvice or a forced single part: HoursTarget is booked as one part with no
                // times, and its wage type is still decided in the loop below.
                BillingPartItem billingPart = new(this)
                {
                    RelatedDay = relatedDay,

                    Hours = HoursTarget!.Value,
                    IsAdditional = false,
                    IsTimeIndeterminate = true,
                    IsOverNight = false,
                    DayType = DayType
                };

                BillingParts.Add(billingPart);
            }
        }

        // Each part gets its day type from its own RelatedDay, so the next-day pieces of an
        // overnight shift are judged by the next day's calendar.
        foreach (BillingPartItem part in BillingParts)
        {
            part.DayType = HolidayCalculator.GetDayType(part.RelatedDay, Parent.Parent.DataRepository, federalStateId, objectId, out HolidayInformation? holidayInformation, true);

            bool isPublicHoliday = part.DayType == DayType.PublicHoliday;

            bool add = true;

            // With a deviation selected, its wage type applies to the part directly. The per-part
            // classification below is used only when the deviation has no wage type, or when it is
            // HolidayProductive but the part isn't on a public holiday.
            if (SelectedHoursRealDeviation != null)
            {
                add = false;

                if (SelectedHoursRealDeviation.TY_S_WageTypeID.HasValue)
                {
                    var wt = (WageType)SelectedHoursRealDeviation.TY_S_WageTypeID.Value;
                    if (wt == WageType.HolidayProductive)
                    {
                        if (isPublicHoliday)
                        {
                            part.WageType = WageType.HolidayProductive;
                        }
                        else
                        {
                            add = true;
                        }
                    }
                    else
                    {
                        part.WageType = wt;
                    }
                }
                else
                {
                    add = true;
                }
            }

            // Classification happens only while wageType is still HolidayUnproductive; a wage type
            // returned by the neighbour check overrides every part at the else branch.
            if (wageType == WageType.HolidayUnproductive)
            {
                if (add)
                {
                    // DayType wird mit isPublicHoliday gelöst
                    if (isPublicHoliday)
                    {
                        // A holiday part on a row whose own day is a holiday is unproductive
                        // holiday time. A part that reaches into a following holiday gets
                        // HolidayProductive, for example the 00:00-06:00 pieces of a 22:00-06:00
                        // shift worked on the eve of a holiday.
                        var type = DayType == DayType.PublicHoliday ? WageType.HolidayUnproductive : WageType.HolidayProductive;

                        part.WageType = type;
                    }
                    else if (part.RelatedDay.DayOfWeek == DayOfWeek.Sunday)
                    {
                        part.WageType = WageType.SundayAddition;
                    }
                    else if (part.IsOverNight)
                    {
                        part.WageType = WageType.NightAddition;
                    }
                    else
                    {
                        part.WageType = WageType.Productive;
                    }
                }
            }
            else
            {
                part.WageType = wageType;
            }
        }

        // Addition parts are appended after the planned parts because the Add-Off branch of
        // GetAdditionBillingParts reads the overnight planned parts already in BillingParts.
        if (SubstituteAddition != null)
        {
            BillingParts.AddRange(GetAdditionBillingParts(relatedDay, federalStateId, objectId));
        }

        foreach (var part in BillingParts)
        {
            // Each part, addition parts included, is rounded to two places with midpoints away
            // from zero, for example 0.125 becomes 0.13.
            part.Hours = Math.Round(part.Hours, 2, MidpointRounding.AwayFromZero);
            part.HoursBreakIncluded = Math.Round(part.HoursBreakIncluded, 2, MidpointRounding.AwayFromZero);

            // In the new tax mode, a night part from 00:00-03:59 that ends by 04:00 loses its tax
            // flag when another night part of this day starts at 22:00 or later, meaning the early
            // hours belong to a shift begun the evening before.
            if (Parent.IsNewTaxMode && part.IsOverNight && part.IsNightAdditionWithTax)
            {
                if (part.TimeFrom != null && part.TimeTo != null && part.TimeFrom.Value.TimeOfDay >= TimeSpan.Zero)
                {
                    // 04:00 minus one minute, so a part must start by 03:59 to qualify.
                    if (part.TimeFrom.Value.TimeOfDay <= TimeSpan.FromHours(4).Add(TimeSpan.FromMinutes(-1)))
                    {
                        if (part.TimeTo.Value.TimeOfDay <= TimeSpan.FromHours(4) && BillingParts.Any(x =>
                            x != part &&
                            x.IsOverNight &&
                            x.TimeFrom != null &&
                            x.TimeTo != null &&
                            x.TimeFrom.Value.TimeOfDay >= TimeSpan.FromHours(22)))
                        {
                            part.IsNightAdditionWithTax = false;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds the nearest scheduled workday before this holiday, and one more day back if that day
    /// was itself a public holiday. If none of those days denies the holiday wage, it looks the
    /// same way after the holiday. The first denying day found supplies the wage type; otherwise
    /// HolidayUnproductive is returned and PublicHolidayWageIsGranted becomes true.
    /// </summary>
    private WageType CheckIfPublicHolidayWageIsGranted()
    {
        WageType wageType = WageType.HolidayUnproductive;
        short federalStateId = Parent.Parent.CurrentFederalStateID;
        int objectId = Parent.Parent.ObjectID;
        DateTime? foundPublicHoliday = null;
        DateTime relatedDay = Day.Day;

        var daySchedule = FindDayBefore(relatedDay);
        // A denying neighbour gives its own deviation's wage type, or Productive when that type is
        // missing.
        if (DenyHolidayWage(daySchedule))
        {
            foundPublicHoliday = daySchedule!.Date;
            wageType = GetWageType(daySchedule!);
        }

        if (foundPublicHoliday == null)
        {
            // The day before is itself a public holiday, so the search moves one more scheduled
            // day back from it.
            if (daySchedule != null && HolidayCalculator.GetDayType(daySchedule!.Date, Parent.Parent.DataRepository, federalStateId, objectId, out _, false) == DayType.PublicHoliday)
            {
                var daySchedule2 = FindDayBefore(daySchedule!.Date);

                if (DenyHolidayWage(daySchedule2))
                {
                    foundPublicHoliday = daySchedule2!.Date;
                    wageType = GetWageType(daySchedule2!);
                }
            }

            if (foundPublicHoliday == null)
            {
                // Only reached when no day before denied the wage.
                var daySchedule3 = FindDayAfter(relatedDay);
                if (DenyHolidayWage(daySchedule3))
                {
                    if (daySchedule3!.TY_S_HoursRealDeviationID != null)
                    {
                        foundPublicHoliday = daySchedule3!.Date;
                        // A deviation without a wage type falls back to Productive.
                        wageType = (WageType?)Parent.Parent.DataRepository.TY_S_HoursRealDeviations[daySchedule3!.TY_S_HoursRealDeviationID!.Value].TY_S_WageTypeID ?? WageType.Productive;
                    }
                }

                // Same step as before the holiday: if the following day is itself a holiday, the
                // next scheduled day after it is checked.
                if (foundPublicHoliday == null && daySchedule3 != null && HolidayCalculator.GetDayType(daySchedule3.Date, Parent.Parent.DataRepository, federalStateId, objectId, out _, false) == DayType.PublicHoliday)
                {
                    var daySchedule4 = FindDayAfter(daySchedule3.Date);

                    if (DenyHolidayWage(daySchedule4))
                    {
                        wageType = GetWageType(daySchedule4!);
                    }
                }
            }
        }

        // The wage counts as granted only when no neighbour replaced the default type.
        PublicHolidayWageIsGranted = wageType == WageType.HolidayUnproductive;

        return wageType;
    }
    /// <summary>
    /// True only when this row has no deviation of its own, and the neighbour has planned hours, no
    /// substitute addition, and a deviation whose DoNotGrantPublicHolidayIfBeforeOrAfter flag is
    /// true. A null neighbour gives false.
    /// </summary>
    private bool DenyHolidayWage(S_DaySchedules? publicHoliday)
    {
        return SelectedHoursRealDeviation == null &&
                publicHoliday != null &&
                publicHoliday.HoursTarget != null &&
                publicHoliday.SubstituteAddition == null &&
                publicHoliday.TY_S_HoursRealDeviationID != null &&
                Parent.Parent.DataRepository.TY_S_HoursRealDeviations[publicHoliday.TY_S_HoursRealDeviationID.Value].DoNotGrantPublicHolidayIfBeforeOrAfter == true;
    }

    /// <summary>
    /// Returns the next scheduled workday after relatedDay. It first looks at this zone's rows in
    /// the current month; if there is none, it looks at the following month's plan for the same
    /// object, work zone and employee. The result may be a synthetic schedule that isn't stored
    /// anywhere, and it is null when nothing is found.
    /// </summary>
    private S_DaySchedules? FindDayAfter(DateTime relatedDay)
    {
        ISchedulingMonthDataResult scheduleMonthData = Parent.Parent.MonthScheduleResult;
        ICollection<DayRowItem> allDayRows = Parent.DayRows;
        var objectID = Parent.Parent.ObjectID;
        var workZoneId = Parent.ZoneSchedule.C_WorkZoneID;
        var employeeID = Parent.ZoneSchedule.E_EmployeeID;

        var curDateOfMonth = new DateTime(Day.Day.Year, Day.Day.Month, 1);

        S_DaySchedules? determineDaySchedule = null;

        // Searching the rows only makes sense when relatedDay lies in this row's month; a
        // relatedDay that is already in the next month, passed from the second step of the holiday
        // check, goes straight to the next-month search.
        DayRowItem? foundSchedule = curDateOfMonth.Month == relatedDay.Month ? allDayRows.Where(x => x.Day.Day > relatedDay).OrderBy(x => x.Day.Day).FirstOrDefault(x => x.HoursTarget is not null) : null;

        if (foundSchedule != null)
        {
            // The copy carries only the fields that DenyHolidayWage and GetWageType read.
            determineDaySchedule = new()
            {
                Date = foundSchedule.Day.Day,
                HoursTarget = foundSchedule.HoursTarget,
                TY_S_HoursRealDeviationID = foundSchedule.TY_S_HoursRealDeviationID,
                SubstituteAddition = foundSchedule.SubstituteAddition
            };
        }
        else
        {
            var nextMonth = curDateOfMonth.AddMonths(1);

            // The search ends before the first day of the month after next, so it never leaves the
            // next month.
            DateTime searchStopperDate = nextMonth.AddMonths(1);

            // Starts on the first of the next month when relatedDay is still in the current month.
            // Example: for 31 January the search starts on 1 February, and for relatedDay 1
            // February it starts on 2 February.
            DateTime startSearchDate = relatedDay.Month != nextMonth.Month ? nextMonth : relatedDay.AddDays(1);

            S_MonthSchedules? nextMonthSchedule = scheduleMonthData.S_MonthSchedules.FirstOrDefault(x => x.C_ObjectID == objectID && x.BeginTime == nextMonth);

            if (nextMonthSchedule != null)
            {
                S_ZoneSchedules? nextMonthZoneSchedule = scheduleMonthData.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == workZoneId && x.S_MonthScheduleID == nextMonthSchedule.S_MonthScheduleID && x.E_EmployeeID == employeeID);

                if (nextMonthZoneSchedule != null)
                {
                    // Weekday templates of the next month's zone schedule keyed by weekday;
                    // ToDictionary throws if two templates share a weekday.
                    Dictionary<DayOfWeek, S_WeekDaySchedules> weekDaySchedules = scheduleMonthData.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID).ToDictionary(x => (DayOfWeek)x.DayOfWeek);

                    var dates = new List<DateTime>();
                    // The full list of the month's days is used only to pick the week for the
                    // OnceInMonth cycle.
                    for (DateTime dt = nextMonth; dt < searchStopperDate; dt = dt.AddDays(1))
                    {
                        dates.Add(dt);
                    }

                    var selectedEvenOdd = nextMonthZoneSchedule.IsCycleEven;
                    var selectedWeekCycle = nextMonthZoneSchedule.TY_S_WeekCycleID;
                    var monthLimitation = nextMonthZoneSchedule.LimitationDate;
                    var monthDischarge = nextMonthZoneSchedule.DischargeDate;
                    var calendarWeekToStartWith = 0;

                    if (selectedEvenOdd.HasValue && selectedWeekCycle.HasValue && selectedWeekCycle == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth)
                    {
                        // The first Monday of the month whose ISO week parity equals IsCycleEven
                        // fixes the only active week. For example, if IsCycleEven is true and the
                        // Mondays fall in weeks 5, 6, 7 and 8, week 6 is chosen. First throws if
                        // no Monday matches.
                        calendarWeekToStartWith = dates.First(x => x.DayOfWeek == DayOfWeek.Monday && x.CalendarWeekISO() % 2 == 0 == selectedEvenOdd.Value).CalendarWeekISO();
                    }

                    for (DateTime workDay = startSearchDate; workDay < searchStopperDate; workDay = workDay.AddDays(1))
                    {
                        DayOfWeek dy = workDay.DayOfWeek;
                        var cw = workDay.CalendarWeekISO();
                        var cwEven = cw % 2 == 0;

                        if (weekDaySchedules.ContainsKey(dy))
                        {
                            S_WeekDaySchedules wds = weekDaySchedules[dy];

                            // Weekdays with no hours or zero hours in the template aren't workdays
                            // and are skipped.
                            if (wds.HoursTotal != null && wds.HoursTotal > 0)
                            {
                                // Days after the limitation or discharge date of that month are
                                // skipped as not worked.
                                if (monthLimitation != null && workDay > monthLimitation.Value.Date) { continue; }
                                if (monthDischarge != null && workDay > monthDischarge.Value.Date) { continue; }

                                if (selectedWeekCycle != null && selectedEvenOdd != null)
                                {
                                    bool continueLoop = false;

                                    switch (selectedWeekCycle)
                                    {
                                        // TwoWeeks skips weeks whose ISO parity differs from
                                        // IsCycleEven, and OnceInMonth skips every week except the
                                        // chosen one; any other cycle skips nothing.
                                        case (int)SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                            continueLoop = cwEven != selectedEvenOdd;
                                            break;
                                        case (int)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                            continueLoop = cw != calendarWeekToStartWith;
                                            break;
                                    }

                                    if (continueLoop) { continue; }
                                }

                                // A stored day schedule is preferred because it carries the
                                // deviation and the addition; without one a synthetic schedule
                                // holds just the template hours.
                                S_DaySchedules? daySchedule = scheduleMonthData.S_DaySchedules.FirstOrDefault(x => x.Date == workDay && x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID);

                                if (daySchedule == null)
                                {
                                    daySchedule = new S_DaySchedules();
                                    daySchedule.Date = workDay;
                                    daySchedule.HoursTarget = wds.HoursTotal;
                                }

                                determineDaySchedule = daySchedule;

                                break;
                            }
                        }
                    }
                }
            }
        }

        return determineDaySchedule;
    }
    /// <summary>
    /// Mirror of FindDayAfter that walks backwards: first through this zone's earlier rows of the
    /// month, then through the previous month's plan, and returns the nearest scheduled workday
    /// before relatedDay or null.
    /// </summary>
    private S_DaySchedules? FindDayBefore(DateTime relatedDay)
    {
        ISchedulingMonthDataResult scheduleMonthData = Parent.Parent.MonthScheduleResult;
        ICollection<DayRowItem> allDayRows = Parent.DayRows;
        var objectID = Parent.Parent.ObjectID;
        var workZoneId = Parent.ZoneSchedule.C_WorkZoneID;
        var employeeID = Parent.ZoneSchedule.E_EmployeeID;

        var curDateOfMonth = new DateTime(Day.Day.Year, Day.Day.Month, 1);

        S_DaySchedules? determineDaySchedule = null;

        // Earlier rows exist only when relatedDay is after the first day of the month; for the
        // first day, or an earlier date, the previous month is searched directly.
        DayRowItem? foundSchedule = relatedDay > curDateOfMonth ? allDayRows.Where(x => x.Day.Day < relatedDay).OrderByDescending(x => x.Day.Day).FirstOrDefault(x => x.HoursTarget is not null) : null;

        if (foundSchedule != null)
        {
            determineDaySchedule = new()
            {
                Date = foundSchedule.Day.Day,
                HoursTarget = foundSchedule.HoursTarget,
                TY_S_HoursRealDeviationID = foundSchedule.TY_S_HoursRealDeviationID,
                SubstituteAddition = foundSchedule.SubstituteAddition
            };
        }
        else
        {
            var previousMonth = curDateOfMonth.AddMonths(-1);

            // When relatedDay is still in this month, the backward walk starts on the last day of
            // the previous month; otherwise it starts on the day before relatedDay.
            DateTime startSearchDate = relatedDay.Month != previousMonth.Month ? curDateOfMonth.AddDays(-1) : relatedDay.AddDays(-1);

            S_MonthSchedules? prevMonthSchedule = scheduleMonthData.S_MonthSchedules.FirstOrDefault(x => x.C_ObjectID == objectID && x.BeginTime == previousMonth);

            if (prevMonthSchedule != null)
            {
                S_ZoneSchedules? prevMonthZoneSchedule = scheduleMonthData.S_ZoneSchedules.FirstOrDefault(x => x.C_WorkZoneID == workZoneId && x.S_MonthScheduleID == prevMonthSchedule.S_MonthScheduleID && x.E_EmployeeID == employeeID);

                if (prevMonthZoneSchedule != null)
                {
                    Dictionary<DayOfWeek, S_WeekDaySchedules> weekDaySchedules = scheduleMonthData.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID).ToDictionary(x => (DayOfWeek)x.DayOfWeek);

                    var dates = new List<DateTime>();
                    for (DateTime dt = previousMonth; dt < curDateOfMonth; dt = dt.AddDays(1))
                    {
                        dates.Add(dt);
                    }

                    var selectedEvenOdd = prevMonthZoneSchedule.IsCycleEven;
                    var selectedWeekCycle = prevMonthZoneSchedule.TY_S_WeekCycleID;
                    var monthLimitation = prevMonthZoneSchedule.LimitationDate;
                    var monthDischarge = prevMonthZoneSchedule.DischargeDate;
                    var calendarWeekToEndWith = 0;

                    if (selectedEvenOdd.HasValue && selectedWeekCycle.HasValue && selectedWeekCycle == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth)
                    {
                        // Chosen the same way as in FindDayAfter: the first Monday of the previous
                        // month with the matching ISO week parity.
                        calendarWeekToEndWith = dates.First(x => x.DayOfWeek == DayOfWeek.Monday && x.CalendarWeekISO() % 2 == 0 == selectedEvenOdd.Value).CalendarWeekISO();
                    }

                    // Walks backwards one day at a time towards the start of the previous month
                    // and stops at the first matching workday.
                    for (DateTime workDay = startSearchDate; workDay > previousMonth; workDay = workDay.AddDays(-1))
                    {
                        DayOfWeek dy = workDay.DayOfWeek;
                        var cw = workDay.CalendarWeekISO();
                        var cwEven = cw % 2 == 0;

                        if (weekDaySchedules.ContainsKey(dy))
                        {
                            S_WeekDaySchedules wds = weekDaySchedules[dy];

                            if (wds.HoursTotal != null && wds.HoursTotal > 0)
                            {
                                if (monthLimitation != null && workDay > monthLimitation.Value.Date) { continue; }
                                if (monthDischarge != null && workDay > monthDischarge.Value.Date) { continue; }

                                if (selectedWeekCycle != null && selectedEvenOdd != null)
                                {
                                    bool continueLoop = false;

                                    switch (selectedWeekCycle)
                                    {
                                        case (int)SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks:
                                            continueLoop = cwEven != selectedEvenOdd;
                                            break;
                                        case (int)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth:
                                            continueLoop = cw != calendarWeekToEndWith;
                                            break;
                                    }

                                    if (continueLoop) { continue; }
                                }

                                // A stored schedule is preferred over a synthetic one, as in the
                                // forward search.
                                S_DaySchedules? daySchedule = scheduleMonthData.S_DaySchedules.FirstOrDefault(x => x.Date == workDay && x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID);

                                if (daySchedule == null)
                                {
                                    daySchedule = new S_DaySchedules();
                                    daySchedule.Date = workDay;
                                    daySchedule.HoursTarget = wds.HoursTotal;
                                }

                                determineDaySchedule = daySchedule;

                                break;
                            }
                        }
                    }
                }
            }
        }

        return determineDaySchedule;
    }

    /// <summary>
    /// Turns SubstituteAddition into billing parts. A value of zero or more is extra time: it comes
    /// from the addition details, or from the source zones in the substitute reason plus the day's
    /// own type. A negative value with planned hours is a reduction, capped at the planned hours. A
    /// negative value without planned hours gives no parts.
    /// </summary>
    private List<BillingPartItem> GetAdditionBillingParts(DateTime today, short federalStateId, int cObjectID)
    {
        DoNotCountAdditionDetailItems = false;

        var result = new List<BillingPartItem>();

        if (SubstituteAddition != null)
        {
            // Case: Erhöhung (Add-Up)
            if (SubstituteAddition.Value >= 0)
            {
                var targetHours = SubstituteAddition.Value;
                double remainingHours = targetHours;

                // Unplanned day of a jumper with a known tax type: the whole addition becomes one
                // part and the detail items aren't used; when neither condition below applies, it
                // falls through to the general rules.
                if (Parent.ZoneSchedule.TY_S_EmployeeTaxTypeID != null && Parent.Parent.DataRepository.TY_S_EmployeeTaxTypes[Parent.ZoneSchedule.TY_S_EmployeeTaxTypeID.Value] is not null && Parent.ZoneSchedule.IsJumper == true && HoursTarget == null)
                {
                    // Tag ist nicht geplant, Schichtträger

                    if (SelectedHoursRealDeviation?.TY_S_WageTypeID != null)
                    {
                        var deviationWageType = (WageType)SelectedHoursRealDeviation.TY_S_WageTypeID!.Value;

                        // A HolidayProductive deviation doesn't take this shortcut and continues
                        // with the general rules.
                        if (deviationWageType != WageType.HolidayProductive)
                        {
                            result.Add(new BillingPartItem(this)
                            {
                                Hours = targetHours,
                                HoursBreakIncluded = 0,
                                IsAdditional = true,
                                IsOverNight = false,
                                IsTimeIndeterminate = true,
                                RelatedDay = today,
                                WageType = deviationWageType,
                                DayType = DayType.NormalDay
                            });

                            DoNotCountAdditionDetailItems = true;

                            return result;
                        }
                    }
                    else if (DayType == DayType.PublicHoliday)
                    {
                        result.Add(new BillingPartItem(this)
                        {
                            Hours = targetHours,
                            HoursBreakIncluded = 0,
                            IsAdditional = true,
                            IsOverNight = false,
                            IsTimeIndeterminate = true,
                            RelatedDay = today,
                            WageType = WageType.HolidayUnproductive,
                            DayType = DayType.NormalDay
                        });

                        DoNotCountAdditionDetailItems = true;

                        return result;
                    }
                }

                // Use Add-Up ADDITIONAL TIME INFORMATION ONLY
                if (AdditionDetailItems.Any(x => x.HoursTotal > 0))
                {
                    var allHoursParts = new List<BillingPartItem>();

                    foreach (S_DayAdditionDetails item in AdditionDetailItems.Where(x => x.HoursTotal > 0))
                    {
                        if (item.HoursTotal is null) continue;

                        // An item without a craft type looks up -1 and counts as productive; only
                        // a found craft type with IsUnproductive set makes the item unproductive.
                        var isUnproductive = Parent.Parent.DataRepository.S_CraftTypes.TryGetValue(item.S_CraftTypeID ?? -1, out var craftType) ? craftType?.IsUnproductive ?? false : false;

                        var itemHoursParts = new List<BillingPartItem>();

                        // A timed item is split into clock windows like planned time; an untimed
                        // item becomes one part with its total hours.
                        if (item.BeginTime is not null && item.EndTime is not null)
                        {
                            itemHoursParts.AddRange(GetBillingParts(today, item.BeginTime!.Value, item.EndTime!.Value, true, item));
                        }
                        else
                        {
                            itemHoursParts.Add(new BillingPartItem(this, item)
                            {
                                RelatedDay = today,

                                Hours = item.HoursTotal.Value,
                                IsAdditional = true,
                                IsTimeIndeterminate = true,
                                IsOverNight = false
                            });
                        }

                        // Sometimes there is a little break, BillingPartItem attribute HoursBreakIncluded
                        if (item.WorkBreak != null)
                        {
                            // The item's own day and night breaks are deducted from its parts the
                            // same way as in CalculateBillingParts.
                            var workBreakForDifferentiation = item.WorkBreak.Value;

                            foreach (BillingPartItem? part in itemHoursParts.Where(x => !x.IsOverNight))
                            {
                                part.HoursBreakIncluded += Math.Min(workBreakForDifferentiation, part.Hours);
                                part.Hours -= part.HoursBreakIncluded;

                                workBreakForDifferentiation -= part.HoursBreakIncluded;

                                if (workBreakForDifferentiation <= 0) { break; }
                            }
                        }
                        if (item.WorkBreakNight != null)
                        {
                            var workBreakForDifferentiation = item.WorkBreakNight.Value;

                            foreach (BillingPartItem? part in itemHoursParts.Where(x => x.IsOverNight))
                            {
                                part.HoursBreakIncluded += Math.Min(workBreakForDifferentiation, part.Hours);
                                part.Hours -= part.HoursBreakIncluded;

                                workBreakForDifferentiation -= part.HoursBreakIncluded;

                                if (workBreakForDifferentiation <= 0) { break; }
                            }
                        }

                        foreach (BillingPartItem part in itemHoursParts)
                        {
                            part.DayType = HolidayCalculator.GetDayType(part.RelatedDay, Parent.Parent.DataRepository, federalStateId, cObjectID, out HolidayInformation? holidayInformation, true);

                            // An unproductive craft overrides every other rule. Otherwise extra
                            // time on a public holiday is HolidayProductive, unlike planned time
                            // on the row's own holiday, which is booked as HolidayUnproductive.
                            if (isUnproductive)
                            {
                                part.WageType = WageType.Unproductive;
                            }
                            else
                            {
                                if (part.DayType == DayType.PublicHoliday)
                                {
                                    part.WageType = WageType.HolidayProductive;
                                }
                                else if (part.RelatedDay.DayOfWeek == DayOfWeek.Sunday)
                                {
                                    part.WageType = WageType.SundayAddition;
                                }
                                else if (part.IsOverNight)
                                {
                                    part.WageType = WageType.NightAddition;
                                }
                                else
                                {
                                    part.WageType = WageType.Productive;
                                }
                            }
                        }

                        allHoursParts.AddRange(itemHoursParts);
                    }

                    return allHoursParts;
                }

                var availableHoursCorrect = 0d;
                var availableHoursCorrectInNightTime = 0d;
                var availableHoursCorrectOnTheWeekend = 0d;
                var availableHoursCorrectOnAHoliday = 0d;

                // The zone numbers that ResolveVT reads from the substitute reason; with none, the
                // whole addition is booked by this day's own type.
                var sourceZoneNumbers = Calculations.ResolveVT(SubstituteReason);

                if (sourceZoneNumbers.Any())
                {
                    foreach (var vtSource in sourceZoneNumbers)
                    {
                        // A source zone is used only when it exists and isn't this zone; its row
                        // for the same day is then required, since First throws otherwise.
                        var zsFromSource = Parent.Parent.AllZoneSchedules.FirstOrDefault(x => x.ZoneNumber == vtSource);

                        if (zsFromSource != null && zsFromSource != Parent)
                        {
                            // Found Source
                            DayRowItem drFromSource = zsFromSource.DayRows.First(x => x.Day == Day);

                            // If there is HoursTarget
                            if (drFromSource.HoursTarget.HasValue)
                            {
                                // The source's day controller gives the hours that can be taken
                                // over: day and night hours on an ordinary weekday, and the total
                                // on a Sunday or a public holiday.
                                DayControllerItem sourceDayController = zsFromSource.ZoneScheduleSettings.DayControllers[drFromSource.DayOfWeek];

                                if (drFromSource.DayType != DayType.PublicHoliday)
                                {
                                    if (drFromSource.DayOfWeek != DayOfWeek.Sunday)
                                    {
                                        var hoursExceptNightTime = GetHoursExceptNightTime(sourceDayController);
                                        if (hoursExceptNightTime.HasValue) { availableHoursCorrect += Math.Round(hoursExceptNightTime.Value, 2, MidpointRounding.AwayFromZero); }
                                        var hoursInNightTime = GetHoursInNightTime(sourceDayController);
                                        if (hoursInNightTime.HasValue) { availableHoursCorrectInNightTime += Math.Round(hoursInNightTime.Value, 2, MidpointRounding.AwayFromZero); }
                                    }
                                    else
                                    {
                                        if (sourceDayController.HoursTotal.HasValue) { availableHoursCorrectOnTheWeekend += sourceDayController.HoursTotal.Value; }
                                    }
                                }
                                else
                                {
                                    if (sourceDayController.HoursTotal.HasValue) { availableHoursCorrectOnAHoliday += sourceDayController.HoursTotal.Value; }
                                }
                            }
                        }
                    }
                }

                var availableHours = 0d;
                var availableHoursInNightTime = 0d;
                var availableHoursOnTheWeekend = 0d;
                var availableHoursOnAHoliday = 0d;

                if (sourceZoneNumbers.Any())
                {
                    // The addition fills the buckets in a fixed order of day, night, Sunday and
                    // holiday, each capped by what the sources provide. Example: an addition of 6h
                    // with sources giving 4h day and 3h night yields 4h day and 2h night, with
                    // nothing left over.
                    availableHours += Math.Min(remainingHours, availableHoursCorrect);
                    remainingHours = Math.Max(0, remainingHours - availableHours);
                    availableHoursInNightTime += Math.Min(remainingHours, availableHoursCorrectInNightTime);
                    remainingHours = Math.Max(0, remainingHours - availableHoursInNightTime);
                    availableHoursOnTheWeekend += Math.Min(remainingHours, availableHoursCorrectOnTheWeekend);
                    remainingHours = Math.Max(0, remainingHours - availableHoursOnTheWeekend);
                    availableHoursOnAHoliday += Math.Min(remainingHours, availableHoursCorrectOnAHoliday);
                    remainingHours = Math.Max(0, remainingHours - availableHoursOnAHoliday);
                }

                // Whatever the sources can't cover goes into the bucket that matches this row's
                // own day type.
                if (remainingHours > 0)
                {
                    if (DayType == DayType.PublicHoliday)
                    {
                        availableHoursOnAHoliday += remainingHours;
                    }
                    else if (DayOfWeek == DayOfWeek.Sunday)
                    {
                        availableHoursOnTheWeekend += remainingHours;
                    }
                    else
                    {
                        availableHours += remainingHours;
                    }
                }

                // Each bucket with hours becomes one untimed additional part; night hours are
                // flagged by wage type only, and IsOverNight stays false.
                if (availableHours > 0)
                {
                    availableHours = Math.Round(availableHours, 2, MidpointRounding.AwayFromZero);

                    result.Add(new BillingPartItem(this)
                    {
                        Hours = availableHours,
                        HoursBreakIncluded = 0,
                        IsAdditional = true,
                        IsOverNight = false,
                        IsTimeIndeterminate = true,
                        RelatedDay = today,
                        WageType = WageType.Productive,
                        DayType = DayType.NormalDay
                    });
                }

                if (availableHoursInNightTime > 0)
                {
                    availableHoursInNightTime = Math.Round(availableHoursInNightTime, 2, MidpointRounding.AwayFromZero);

                    result.Add(new BillingPartItem(this)
                    {
                        Hours = availableHoursInNightTime,
                        HoursBreakIncluded = 0,
                        IsAdditional = true,
                        IsOverNight = false,
                        IsTimeIndeterminate = true,
                        RelatedDay = today,
                        WageType = WageType.NightAddition,
                        DayType = DayType.NormalDay
                    });
                }

                if (availableHoursOnTheWeekend > 0)
                {
                    availableHoursOnTheWeekend = Math.Round(availableHoursOnTheWeekend, 2, MidpointRounding.AwayFromZero);

                    result.Add(new BillingPartItem(this)
                    {
                        Hours = availableHoursOnTheWeekend,
                        HoursBreakIncluded = 0,
                        IsAdditional = true,
                        IsOverNight = false,
                        IsTimeIndeterminate = true,
                        RelatedDay = today,
                        WageType = WageType.SundayAddition,
                        DayType = DayType.Sunday
                    });
                }

                if (availableHoursOnAHoliday > 0)
                {
                    availableHoursOnAHoliday = Math.Round(availableHoursOnAHoliday, 2, MidpointRounding.AwayFromZero);

                    result.Add(new BillingPartItem(this)
                    {
                        Hours = availableHoursOnAHoliday,
                        HoursBreakIncluded = 0,
                        IsAdditional = true,
                        IsOverNight = false,
                        IsTimeIndeterminate = true,
                        RelatedDay = today,
                        WageType = WageType.HolidayProductive,
                        DayType = DayType.PublicHoliday
                    });
                }
            }
            // Case: Guthaben (Add-Off)
            else if (HoursTarget != null)
            {
                DayType dayType = DayType.NormalDay;
                WageType wageType = WageType.Productive;
                if (DayType == DayType.PublicHoliday)
                {
                    dayType = DayType.PublicHoliday;
                    wageType = WageType.HolidayUnproductive;
                }
                else if (DayOfWeek == DayOfWeek.Sunday)
                {
                    dayType = DayType.Sunday;
                    wageType = WageType.SundayAddition;
                }
                else if (BillingParts.Any(x => x.IsOverNight))
                {
                    wageType = WageType.NightAddition;
                }
                // A deviation wage type overrides the type derived from the day.
                if (SelectedHoursRealDeviation?.TY_S_WageTypeID != null)
                {
                    wageType = (WageType)SelectedHoursRealDeviation.TY_S_WageTypeID!.Value;
                }

                // The reduction can't exceed the planned hours. Example: a target of 8h with an
                // addition of -10h gives -8h.
                var calculatedSubstituteAddition = Math.Max(SubstituteAddition.Value, HoursTarget.Value * -1);

                if (wageType == WageType.NightAddition)
                {
                    // The night hours already planned in BillingParts, negated; this is why
                    // CalculateBillingParts builds the planned parts first.
                    var hoursInNightTime = Math.Round(BillingParts.Where(x => x.IsOverNight).Sum(x => x.Hours), 2) * -1;

                    // A reduction larger than the night hours is split. Example: 3h of night and a
                    // reduction of -5h give -3h NightAddition and -2h Productive; a reduction of
                    // -2h gives a single -2h NightAddition part.
                    if (calculatedSubstituteAddition < hoursInNightTime)
                    {
                        result.Add(new BillingPartItem(this)
                        {
                            Hours = hoursInNightTime,
                            HoursBreakIncluded = 0,
                            IsAdditional = false,
                            IsOverNight = false,
                            IsTimeIndeterminate = true,
                            RelatedDay = today,
                            WageType = WageType.NightAddition,
                            DayType = dayType
                        });

                        result.Add(new BillingPartItem(this)
                        {
                            Hours = (calculatedSubstituteAddition - hoursInNightTime),
                            HoursBreakIncluded = 0,
                            IsAdditional = false,
                            IsOverNight = false,
                            IsTimeIndeterminate = true,
                            RelatedDay = today,
                            WageType = WageType.Productive,
                            DayType = dayType
                        });
                    }
                    else
                    {
                        result.Add(new BillingPartItem(this)
                        {
                            Hours = calculatedSubstituteAddition,
                            HoursBreakIncluded = 0,
                            IsAdditional = false,
                            IsOverNight = false,
                            IsTimeIndeterminate = true,
                            RelatedDay = today,
                            WageType = wageType,
                            DayType = dayType
                        });
                    }
                }
                else
                {
                    result.Add(new BillingPartItem(this)
                    {
                        Hours = calculatedSubstituteAddition,
                        HoursBreakIncluded = 0,
                        IsAdditional = false,
                        IsOverNight = false,
                        IsTimeIndeterminate = true,
                        RelatedDay = today,
                        WageType = wageType,
                        DayType = dayType
                    });
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Cuts the range from start to end on relatedDay into fixed windows over two days: 00-04 and
    /// 04-05 night, 05-22 day, and 22-24 night, repeated for the next day. Each overlap becomes a
    /// timed part, the rounding difference is added to the last part, and missing times give an
    /// empty list.
    /// </summary>
    private List<BillingPartItem> GetBillingParts(DateTime relatedDay, TimeSpan? workStartTime, TimeSpan? workEndTime, bool isAdditional, S_DayAdditionDetails? detailItem = null)
    {
        var result = new List<BillingPartItem>();

        if (workStartTime != null && workEndTime != null)
        {
            // Only the date is kept, so the times are added from midnight.
            relatedDay = relatedDay.Date;

            var from = relatedDay.Add(workStartTime!.Value);
            var to = relatedDay.Add(workEndTime!.Value);

            // An end before the start means the shift crosses midnight. Equal times give an empty
            // range, no parts and nothing to correct.
            var overMidnight = from > to;

            if (overMidnight)
            {
                to = to.AddDays(1);
            }

            // decimal because this value is used and validated against with decimal (also millis needed)
            decimal hoursTotalShouldBe = Math.Round((decimal)(to - from).TotalMinutes / 60M, 2, MidpointRounding.AwayFromZero);
            // decimal because this value is used and validated against with decimal (also millis needed)
            decimal hoursTotalWhichAsSet = 0;

            var fullRange = new DateRange(from, to);

            Dictionary<DateRange, bool> dateRanges = new()
            {
                { new(relatedDay, relatedDay.AddHours(04)), true },
                { new(relatedDay.AddHours(04), relatedDay.AddHours (05)), true},
                { new(relatedDay.AddHours(05), relatedDay.AddHours (22)), false},
                { new(relatedDay.AddHours(22), relatedDay.AddDays(1)), true},
                { new(relatedDay.AddDays(1), relatedDay.AddDays(1).AddHours (04)), true},
                { new(relatedDay.AddDays(1).AddHours(04), relatedDay.AddDays(1).AddHours (05)), true },
                { new(relatedDay.AddDays(1).AddHours(05), relatedDay.AddDays(1).AddHours (22)), false},
                { new(relatedDay.AddDays(1).AddHours(22), relatedDay.AddDays(2)), true}
            };

            foreach (var kvp in dateRanges)
            {
                var intersection = DateRange.Intersect(kvp.Key, fullRange);

                // Only overlaps with positive length and both ends set become parts, so windows
                // outside the range are skipped.
                if (intersection.HasValue && intersection.Value.Diff?.TotalHours > 0 && intersection.Value.From.HasValue && intersection.Value.To.HasValue)
                {
                    var hoursTotal = (decimal)(intersection.Value.Diff.Value).TotalMinutes / 60M;

                    hoursTotalWhichAsSet += Math.Round(hoursTotal, 2, MidpointRounding.AwayFromZero);

                    // RelatedDay is the date the piece falls on, so pieces after midnight belong
                    // to the next day. Hours hold the unrounded value, and CalculateBillingParts
                    // rounds them later.
                    result.Add(new BillingPartItem(this, detailItem)
                    {
                        RelatedDay = intersection.Value.From!.Value.Date,
                        TimeFrom = intersection.Value.From,
                        TimeTo = intersection.Value.To,
                        Hours = (double)hoursTotal,

                        IsAdditional = isAdditional,
                        IsTimeIndeterminate = false,
                        IsOverNight = kvp.Value
                    });

                    var lastResult = result.Last();

                    // In the new tax mode night pieces carry the tax flag, except the 00-04 piece
                    // of the next day when the shift started the evening before.
                    if (lastResult.IsOverNight && Parent.IsNewTaxMode)
                    {
                        lastResult.IsNightAdditionWithTax = true;

                        if (overMidnight)
                        {
                            if (kvp.Key.From == relatedDay.AddDays(1) && kvp.Key.To == relatedDay.AddDays(1).AddHours(04))
                            {
                                lastResult.IsNightAdditionWithTax = false;
                            }
                        }
                    }
                }
            }

            hoursTotalWhichAsSet = Math.Round(hoursTotalWhichAsSet, 2, MidpointRounding.AwayFromZero);

            // Per-piece rounding can drift from the total. Example: 04:40-05:20 gives two
            // 20-minute pieces that round to 0.33 each, 0.66 in all, against 0.67 for the whole;
            // the last piece gets the 0.01, so after the final rounding the pieces show 0.33 and
            // 0.34.
            if (hoursTotalShouldBe != hoursTotalWhichAsSet)
            {
                decimal val = hoursTotalShouldBe - hoursTotalWhichAsSet;

                result.Last().Hours += (double)val;
            }
        }

        return result;
    }

    /// <summary>
    /// Allow function to be used for JumperCalculation and for Printing-Api!
    /// </summary>
    public static double? GetHoursExceptNightTime(DayControllerItem dayController)
    {
        if (dayController.ManualAdvice != null)
        {
            return dayController.HoursTotal;
        }

        var hoursExceptNightTime = Calculations.GetHoursExceptNightTime(dayController.WorkStart, dayController.WorkEnd);

        if (hoursExceptNightTime != null && dayController.WorkBreak != null)
        {
            hoursExceptNightTime = Math.Max(0, hoursExceptNightTime.Value - dayController.WorkBreak.Value);
        }

        return hoursExceptNightTime;
    }
    /// <summary>
    /// Allow function to be used for JumperCalculation and for Printing-Api!
    /// </summary>
    public static double? GetHoursInNightTime(DayControllerItem dayController)
    {
        if (dayController.ManualAdvice != null)
        {
            return null;
        }

        var hoursInNightTime = Calculations.GetHoursInNightTime(dayController.WorkStart, dayController.WorkEnd);

        if (hoursInNightTime != null && dayController.WorkBreakNight != null)
        {
            hoursInNightTime = Math.Max(0, hoursInNightTime.Value - dayController.WorkBreakNight.Value);
        }

        return hoursInNightTime;
    }
    /// <summary>
    /// Productive when the schedule has no deviation, or when the deviation has no wage type.
    /// </summary>
    private WageType GetWageType(S_DaySchedules daySchedule)
    {
        if (daySchedule.TY_S_HoursRealDeviationID == null)
        {
            return WageType.Productive;
        }

        return (WageType?)Parent.Parent.DataRepository.TY_S_HoursRealDeviations[daySchedule.TY_S_HoursRealDeviationID.Value].TY_S_WageTypeID ?? WageType.Productive;
    }

    /// <summary>
    /// Called once from the constructor; AdditionDetailItems stays filtered to this row's day
    /// schedule ID.
    /// </summary>
    private void Initialize()
    {
        BillingParts = [];

        AdditionDetailItems = DaySchedule != null ? Parent.Parent.MonthScheduleResult.S_DayAdditionDetails.Where(x => x.S_DayScheduleID == DaySchedule!.S_DayScheduleID).ToList() : new List<S_DayAdditionDetails>();
    }

    /// <summary>
    /// The substraction should be done in case of the selectedHoursRealDeviation is able to do the action via the database flag SubstractFromFlatCharge is set.
    /// The substraction should be done in case a BillingPart has one of the wage types to be substracted from the flat charge.
    /// </summary>
    public bool ShouldBeSubstractedFromFlatCharge()
    {
        return HoursTarget != null &&
            ((SelectedHoursRealDeviation != null && SelectedHoursRealDeviation.SubstractFromFlatCharge == true) || BillingParts.Any(x => Parent.Parent.SubstractWageTypesFromFlatCharge.Contains(x.WageType)));
    }

    /// <summary>
    /// Matches "VT" followed by one or more zone tokens: digits with an optional single uppercase
    /// letter, separated by "+" or ",". "VT12" and "VT 3A+4, 7" both match.
    /// </summary>
    public static readonly Regex VT_REGEX = new(@"^VT\s*(\d+[A-Z]{0,1})(\s*[+,]\s*(\d+[A-Z]{0,1}))*$", RegexOptions.Compiled);
}
