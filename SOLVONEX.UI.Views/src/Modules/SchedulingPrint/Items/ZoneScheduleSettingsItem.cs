using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    public class ZoneScheduleSettingsItem : BindableBase
    {
        public ZoneScheduleSettingsItem(ZoneScheduleItem parent)
        {
            Parent = parent;
            Initialize();
        }

        /// <summary>
        /// Gets a value indicating whether billing is actual (T) or planned ("").
        /// </summary>
        public string ActualBilling => ZoneSchedule.IsActualBilling == true ? "T" : "";

        /// <summary>
        /// Gets or sets the summary of craft types used.
        /// </summary>
        public string? CraftTypeSummary { get; set; }

        /// <summary>
        /// Gets the daily rate (hourly rate * target hours).
        /// </summary>
        public double? DailyRate => (HourlyRate == null || HoursTarget == null) 
            ? null 
            : (double)Round((decimal)HoursTarget.Value * (decimal)HourlyRate.Value);

        /// <summary>
        /// Gets or sets the day controllers for settings per day of week.
        /// </summary>
        public Dictionary<DayOfWeek, DayControllerItem> DayControllers { get; set; }

        /// <summary>
        /// Gets the date when the employee is discharged/finalized.
        /// </summary>
        public DateTime? DischargeDate => ZoneSchedule.DischargeDate;

        /// <summary>
        /// Gets the deviant cost unit.
        /// </summary>
        public string DeviantCostUnit => ZoneSchedule.DeviantCostUnit?.ToString() ?? "";

        /// <summary>
        /// Gets the employee name.
        /// </summary>
        public string? Employee
        {
            get
            {
                if (!ZoneSchedule.E_EmployeeID.HasValue)
                    return null;
                
                // The employee may have been deleted while the schedule still references it, so a
                // marker text is shown instead of throwing.
                if (!Parent.Parent.DataRepository.E_Employees.ContainsKey(ZoneSchedule.E_EmployeeID.Value))
                    return "AN gelöscht";
                
                var employee = Parent.Parent.DataRepository.E_Employees[ZoneSchedule.E_EmployeeID.Value];
                return $"{employee.LastName}, {employee.FirstName}";
            }
        }

        /// <summary>
        /// Gets the employee number.
        /// </summary>
        public string? EmployeeNumber
        {
            get
            {
                if (!ZoneSchedule.E_EmployeeID.HasValue)
                    return null;
                
                // Same deleted-employee marker as the name, so both print columns stay consistent.
                if (!Parent.Parent.DataRepository.E_Employees.ContainsKey(ZoneSchedule.E_EmployeeID.Value))
                    return "AN gelöscht";
                
                var employee = Parent.Parent.DataRepository.E_Employees[ZoneSchedule.E_EmployeeID.Value];
                return employee.EmployeeNumber?.ToString();
            }
        }

        /// <summary>
        /// Gets the employee tax type short name.
        /// </summary>
        public string EmployeeTaxType => ZoneSchedule.TY_S_EmployeeTaxTypeID.HasValue 
            ? Parent.Parent.DataRepository.TY_S_EmployeeTaxTypes[ZoneSchedule.TY_S_EmployeeTaxTypeID.Value].ShortName 
            : "";

        /// <summary>
        /// Gets the even/odd cycle indicator.
        /// </summary>
        public string EvenOdd => !ZoneSchedule.IsCycleEven.HasValue 
            ? "" 
            : ZoneSchedule.IsCycleEven == false ? "ung. KW" : "ger. KW";

        /// <summary>
        /// Gets or sets the flat charge calculation.
        /// </summary>
        public string? FlatCharge { get; set; }

        /// <summary>
        /// Gets the hourly rate.
        /// </summary>
        public double? HourlyRate => ZoneSchedule.HourlyRate;

        /// <summary>
        /// Gets the target hours.
        /// </summary>
        public double? HoursTarget => ZoneSchedule.HoursTarget;

        /// <summary>
        /// Gets the information text.
        /// </summary>
        public string? Information => ZoneSchedule.Information;

        /// <summary>
        /// Gets a value indicating whether the flat charge is calculated.
        /// </summary>
        public bool IsFlatChargeCalculated { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the flat charge is displayed.
        /// </summary>
        public bool IsFlatChargeDisplayed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the discharge date is in this month.
        /// </summary>
        public bool IsDischargeDateThisMonth =>
            DischargeDate != null &&
            DischargeDate.Value.Year == Month.Year &&
            DischargeDate.Value.Month == Month.Month;

        /// <summary>
        /// Gets a value indicating whether this is a key object.
        /// </summary>
        public string IsKeyObject => !ZoneSchedule.IsKeyObject.HasValue 
            ? "" 
            : ZoneSchedule.IsKeyObject == false ? "Nein" : "Ja";

        /// <summary>
        /// Gets a value indicating whether the limitation date is in this month.
        /// </summary>
        public bool IsLimitationDateThisMonth =>
            LimitationDate != null &&
            LimitationDate.Value.Year == Month.Year &&
            LimitationDate.Value.Month == Month.Month;

        /// <summary>
        /// Gets the leave entitlement.
        /// </summary>
        public double? LeaveEntitlement => ZoneSchedule.LeaveEntitlement;

        /// <summary>
        /// Gets the leave of the previous year.
        /// </summary>
        public double? LeavePreviousYear => ZoneSchedule.LeavePreviousYear;

        /// <summary>
        /// Gets the limitation date.
        /// </summary>
        public DateTime? LimitationDate => ZoneSchedule.LimitationDate;

        /// <summary>
        /// Gets or sets the month for this schedule.
        /// </summary>
        public DateTime Month { get; set; }

        /// <summary>
        /// Gets the notes.
        /// </summary>
        public string? Notes => ZoneSchedule.Notes;

        /// <summary>
        /// Gets the notes of the division manager.
        /// </summary>
        public string? NotesDevisionManager => ZoneSchedule.NotesDevisionManager;

        /// <summary>
        /// Gets or sets the parent zone schedule item.
        /// </summary>
        public ZoneScheduleItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the sums for this schedule.
        /// </summary>
        public ZoneScheduleSumsItem Sums { get; set; }

        /// <summary>
        /// Gets or sets the total VT sum.
        /// </summary>
        public string? SumVt { get; set; }

        /// <summary>
        /// Gets the surveillance text.
        /// </summary>
        public string? Surveillance => ZoneSchedule.Surveillance;

        /// <summary>
        /// Gets the week cycle short name.
        /// </summary>
        public string WeekCycle => ZoneSchedule.TY_S_WeekCycleID.HasValue 
            ? Parent.Parent.DataRepository.TY_S_WeekCycles[ZoneSchedule.TY_S_WeekCycleID.Value].ShortName 
            : "";

        /// <summary>
        /// Gets or sets the week rows for the schedule.
        /// </summary>
        public List<WeekRowItem> WeekRows { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether hours are shown normally.
        /// </summary>
        public bool ShowHoursNormal { get; set; }

        private S_ZoneSchedules ZoneSchedule => Parent.ZoneSchedule;


        /// <summary>
        /// Calculates the craft type summary.
        /// </summary>
        public void CalculateCraftTypeSummary()
        {
            var hours = new Dictionary<string, decimal>();
            var craftTypes = Parent.Parent.DataRepository.S_CraftTypes;

            foreach (var dayRowItem in Parent.DayRows)
            {
                // Day rows are treated as ordered by date: the first limited or discharged day
                // ends the scan, and all later days are ignored too.
                if (dayRowItem.IsLimitedOrDischarged)
                    break;

                if (!dayRowItem.DoNotCountAdditionDetailItems)
                {
                    foreach (var additionDetail in dayRowItem.AdditionDetailItems)
                    {
                        if (additionDetail.HoursTotal != null)
                        {
                            if (additionDetail.S_CraftTypeID != null)
                            {
                                // Craft types missing from the repository are skipped rather than
                                // counted under an unknown name.
                                if (craftTypes.ContainsKey(additionDetail.S_CraftTypeID.Value))
                                {
                                    var shortName = craftTypes[additionDetail.S_CraftTypeID.Value].ShortName;

                                    if (!hours.ContainsKey(shortName))
                                        hours[shortName] = 0;

                                    hours[shortName] += (decimal)additionDetail.HoursTotal;
                                }
                            }
                        }
                    }
                }
            }

            // Sorted by short name so the printed order stays stable; e.g. "EL 3.5h | MA 12h".
            CraftTypeSummary = hours.Any() 
                ? string.Join(" | ", hours.OrderBy(x => x.Key).Select(x => $"{x.Key} {Round(x.Value)}h")) 
                : "";
        }

        /// <summary>
        /// Calculates the flat charge for apprentices.
        /// </summary>
        public void CalculateFlatCharge()
        {
            // Without an hourly rate no amount can be derived, so every flat charge flag is reset
            // and hours are shown normally.
            if (this.HourlyRate == null)
            {
                this.FlatCharge = null;
                IsFlatChargeCalculated = false;
                IsFlatChargeDisplayed = false;
                ShowHoursNormal = true;
                return;
            }

            var hourlyRate = (decimal)this.HourlyRate.Value;
            var calculatedDayRows = Parent.DayRows.Where(x => x.IsCalculated).ToList();
            // Looks up the tax type by key without a presence check, so an ID absent from the
            // repository throws.
            var isTaxTypeN = ZoneSchedule.TY_S_EmployeeTaxTypeID != null && 
                             Parent.Parent.DataRepository.TY_S_EmployeeTaxTypes[ZoneSchedule.TY_S_EmployeeTaxTypeID.Value].TaxType == "N";
            var isJumper = ZoneSchedule.IsJumper == true;
            var isActualBillingTypeT = this.ActualBilling == "T";

            // Local function to calculate day rate
            decimal GetDayRate(double hours)
            {
                // Actual billing keeps full precision per day and relies on the final rounding;
                // planned billing rounds each day to cents first, so sums can differ by a few
                // cents.
                return isActualBillingTypeT ? (decimal)hours * hourlyRate : Round((decimal)hours * hourlyRate);
            }

            // Show flatcharge?
            IsFlatChargeCalculated = isTaxTypeN;
            // The charge is still calculated for jumpers and actual billing, but only shown as a
            // flat amount for planned, non-jumper N tax types; otherwise hours are shown normally.
            IsFlatChargeDisplayed = isTaxTypeN && !isActualBillingTypeT && !isJumper;
            ShowHoursNormal = !IsFlatChargeDisplayed;

            if (!IsFlatChargeCalculated)
            {
                this.FlatCharge = null;
                return;
            }

            if (Parent.DayRows.Any(x => x.HoursTarget != null))
            {
                // When every day with target hours is either not calculated or fully deducted, the
                // charge is zero and the cycle-based sum is skipped.
                if (Parent.DayRows.Where(x => x.HoursTarget != null).All(x => !x.IsCalculated || x.ShouldBeSubstractedFromFlatCharge()))
                {
                    this.FlatCharge = $"{0:c}";
                    return;
                }
            }

            decimal value = 0;
            bool isTwoWeekCycle = ZoneSchedule.TY_S_WeekCycleID == (short)SharedLibrary.GlobalEnums.WeekCycles.OnceInMonth;
            bool isActualBillingOrTwoWeekCycle = isActualBillingTypeT || isTwoWeekCycle;

            // With actual billing or a two-week cycle the charge is the sum of the real calculated
            // days; otherwise it is a weekly pattern projected over the month.
            if (isActualBillingOrTwoWeekCycle)
            {
                foreach (var dr in calculatedDayRows)
                {
                    if (dr.HoursTarget != null)
                    {
                        decimal dayRate = GetDayRate(dr.HoursTarget.Value);
                        value += dayRate;
                    }
                }
            }
            else
            {
                var isCycleEven = ZoneSchedule.TY_S_WeekCycleID == (short)SharedLibrary.GlobalEnums.WeekCycles.TwoWeeks;
                foreach (var dayController in DayControllers.Values)
                {
                    if (dayController.HoursTotal != null)
                    {
                        var monthlyDailyRate = Round((decimal)dayController.HoursTotal.Value * hourlyRate);
                        if (isCycleEven)
                        {
                            // An even-week cycle counts half the weeks, so the weekday rate is
                            // halved before the 4.35 weeks-per-month factor; e.g. 4h at 12.50 =
                            // 50.00, times .5 and 4.35 = 108.75.
                            value += monthlyDailyRate * .5m * 4.35m;
                        }
                        else
                        {
                            value += monthlyDailyRate * 4.35m;
                        }

                        DateTime? maxValidWorkDate = default;
                        if (DischargeDate.HasValue)
                            maxValidWorkDate = DischargeDate;

                        if (LimitationDate.HasValue)
                        {
                            // The earlier of discharge and limitation date wins, because work ends
                            // at whichever comes first.
                            if (maxValidWorkDate == default || maxValidWorkDate.Value > LimitationDate.Value)
                                maxValidWorkDate = LimitationDate;
                        }

                        if (maxValidWorkDate != default)
                        {
                            // Whole dates are compared, so an end date in a later month trims
                            // nothing and one in an earlier month trims every target day.
                            var invalidTargetHoursCountDays = Parent.DayRows.Count(x =>
                                x.HasHoursTarget &&
                                x.DayOfWeek == dayController.DayOfWeek &&
                                x.Day.Day > maxValidWorkDate.Value);

                            // Each target day of this weekday after the end date is taken back at
                            // the full weekday rate; e.g. two such Mondays at 50.00 remove 100.00.
                            if (invalidTargetHoursCountDays > 0)
                                value -= monthlyDailyRate * invalidTargetHoursCountDays;
                        }
                    }
                }
            }

            foreach (var dr in calculatedDayRows)
            {
                if (dr.HoursTarget > 0)
                {
                    if (dr.ShouldBeSubstractedFromFlatCharge())
                    {
                        decimal dayRate = GetDayRate(dr.HoursTarget.Value);
                        value -= dayRate;
                    }
                    else if (dr.SubstituteAddition < 0)
                    {
                        // The negative substitution is capped at the day's target hours, so a day
                        // never takes off more than its own target; e.g. target 4h, substitution
                        // -6h deducts only 4h.
                        decimal dayRateHours = GetDayRate(Math.Abs(Math.Max(dr.SubstituteAddition.Value, dr.HoursTarget.Value * -1)));
                        value -= dayRateHours;
                    }
                    else if (dr.DayType == DayType.Holiday && dr.SubstituteAddition > 0)
                    {
                        // Holiday surplus hours only reduce the charge when a deviation is set and
                        // it is not the productive ("P") one; the deduction is limited to the day's
                        // target rate.
                        if (dr.TY_S_HoursRealDeviationID != null && dr.SelectedHoursRealDeviation.ShortName != "P")
                        { 
                            decimal dayRateTarget = GetDayRate(dr.HoursTarget.Value);
                            decimal dayRateAddition = GetDayRate(dr.SubstituteAddition.Value);
                            decimal dayRateSubstraction = Math.Min(dayRateTarget, dayRateAddition);
                            value -= dayRateSubstraction;
                        }
                    }
                }
            }

            // Deductions can exceed the monthly amount, so the result is floored at zero after
            // rounding to cents.
            value = Math.Max(Round(value), 0);
            this.FlatCharge = $"{value:c}";
        }

        /// <summary>
        /// Calculates the sum of VT.
        /// </summary>
        public void CalculateVtSum()
        {
            var result = 0d;
            foreach (var dayRowItem in Parent.DayRows)
            {
                if (dayRowItem.IsLimitedOrDischarged)
                    break;

                // Days with a granted holiday wage only count toward VT when their deviation short
                // name is "P".
                if (dayRowItem.PublicHolidayWageIsGranted)
                {
                    if (dayRowItem.SelectedHoursRealDeviation?.ShortName != "P")
                        continue;
                }

                // Only positive substitutions whose reason matches the VT pattern are summed; an
                // empty total prints as an empty string rather than 0.
                if (dayRowItem.SubstituteAddition > 0 &&
                    !string.IsNullOrWhiteSpace(dayRowItem.SubstituteReason) &&
                    DayRowItem.VT_REGEX.IsMatch(dayRowItem.SubstituteReason))
                {
                    result += dayRowItem.SubstituteAddition.Value;
                }
            }
            SumVt = $"{(result > 0 ? $"{Round(result)}" : "")}";
        }

        private void Initialize()
        {
            // The first of the month is used so that the year and month comparisons for discharge
            // and limitation dates have a fixed reference.
            this.Month = new DateTime((int)Parent.Parent.Year, (int)Parent.Parent.Month, 1);

            WeekRows = [];
            Sums = new(this);
            DayControllers = [];
            // Seven rows, one per printed line: hours, manual advice, day rate, start, end, break
            // and night break, by index 0 to 6.
            for (int i = 0; i < 7; i++)
                WeekRows.Add(new());
            for (short i = 0; i < 7; i++)
            {
                // Maps index 0 to 6 onto Monday through Sunday, since DayOfWeek numbers Sunday as
                // 0; the controllers are therefore inserted Monday first.
                var day = (short)((i + 1) % 7);
                var dayOfWeek = (DayOfWeek)day;
                // A weekday without a stored schedule still gets a controller with a null result,
                // so lookups by any DayOfWeek succeed.
                var zoneScheduleResult =
                    Parent.Parent.MonthScheduleResult.S_WeekDaySchedules.FirstOrDefault(x => x.DayOfWeek == day && x.S_ZoneScheduleID == ZoneSchedule.S_ZoneScheduleID);
                DayControllers[dayOfWeek] = new DayControllerItem(dayOfWeek, zoneScheduleResult);
                if (zoneScheduleResult != null)
                {
                    if (zoneScheduleResult.HoursTotal != null)
                        WeekRows[0].SetValue(dayOfWeek, $"{Round(zoneScheduleResult.HoursTotal.Value)}");

                    if (zoneScheduleResult.ManualAdvice != null)
                        WeekRows[1].SetValue(dayOfWeek, $"{Round(zoneScheduleResult.ManualAdvice.Value)}");

                    if (zoneScheduleResult.DayRate != null)
                        WeekRows[2].SetValue(dayOfWeek, $"{Round(zoneScheduleResult.DayRate.Value)}");

                    if (zoneScheduleResult.WorkStart != null)
                        WeekRows[3].SetValue(dayOfWeek, $"{zoneScheduleResult.WorkStart.Value.ToString().Substring(0, 5)}");

                    if (zoneScheduleResult.WorkEnd != null)
                        WeekRows[4].SetValue(dayOfWeek, $"{zoneScheduleResult.WorkEnd.Value.ToString().Substring(0, 5)}");

                    if (zoneScheduleResult.WorkBreak != null)
                        WeekRows[5].SetValue(dayOfWeek, $"{Round(zoneScheduleResult.WorkBreak.Value)}");

                    if (zoneScheduleResult.WorkBreakNight != null)
                        WeekRows[6].SetValue(dayOfWeek, $"{Round(zoneScheduleResult.WorkBreakNight.Value)}");
                }
            }
        }

        /// <summary>
        /// Two decimals with midpoints away from zero, e.g. 2.345 becomes 2.35 instead of banker's
        /// 2.34.
        /// </summary>
        private static decimal Round(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        private static double Round(double value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }
    }
}
