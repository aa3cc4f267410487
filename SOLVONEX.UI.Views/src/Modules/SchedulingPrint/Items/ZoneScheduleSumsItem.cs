/*
 * Works out a zone schedule's monthly sums per sum type and shows them as text. It walks the day
 * rows' billing parts and applies the repository's wage-type-to-sum-type rules, adding hours or
 * day strokes ("TS") to per-type totals. The constructor only loads the lookups and fills
 * DisplaySums with nulls, so the named properties stay null until CalculateAll runs. Parent
 * reaches the limitation and discharge dates, Parent.Parent the ZoneSchedule and DayRows, and
 * Parent.Parent.Parent the DataRepository. Each named property indexes DisplaySums with a
 * SummaryTypeId value, so that value must be a key of the repository's sum types.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    public class ZoneScheduleSumsItem : BindableBase
    {
        #region Constructor

        public ZoneScheduleSumsItem(ZoneScheduleSettingsItem parent)
        {
            Parent = parent;
            Initialize();
        }

        #endregion Constructor

        #region Properties

        public string Addition => DisplaySums[(short)SummaryTypeId.Addition];

        public string AdditionDay => DisplaySums[(short)SummaryTypeId.AdditionDay];

        public string AdditionHoliday => DisplaySums[(short)SummaryTypeId.AdditionHoliday];

        public string AdditionNight => DisplaySums[(short)SummaryTypeId.AdditionNight];

        public string AdditionSunday => DisplaySums[(short)SummaryTypeId.AdditionSunday];

        public string Diseased => DisplaySums[(short)SummaryTypeId.Diseased];

        /// <summary>
        /// Keyed by sum type ID, with the same keys as SumTypes. A null value means the sum is zero
        /// or has not been calculated yet.
        /// </summary>
        public Dictionary<short, string> DisplaySums { get; set; }
        public string Holiday => DisplaySums[(short)SummaryTypeId.Holiday];

        public string HolidayProductive => DisplaySums[(short)SummaryTypeId.HolidayProductive];

        public string Hours => DisplaySums[(short)SummaryTypeId.Hours];

        public string HoursTotal => DisplaySums[(short)SummaryTypeId.HoursTotal];

        public bool IsActualBilling { get; set; }

        public bool IsJumper { get; set; }

        public bool IsTaxTypeB { get; set; }

        public bool IsTaxTypeN { get; set; }

        public string Leave => DisplaySums[(short)SummaryTypeId.Leave];

        public string LeaveAdditional => DisplaySums[(short)SummaryTypeId.LeaveAdditional];

        public string LeaveCompensation => DisplaySums[(short)SummaryTypeId.LeaveCompensation];

        public string LeavePreviousYear => DisplaySums[(short)SummaryTypeId.LeavePreviousYear];

        public string NightAddition => DisplaySums[(short)SummaryTypeId.NightAddition];

        public ZoneScheduleSettingsItem Parent { get; set; }

        public Dictionary<short, TY_S_SumTypes> SumTypes { get; set; }

        public string SundayAddition => DisplaySums[(short)SummaryTypeId.SundayAddition];

        public Dictionary<WageType, TY_S_WageTypes> WageTypeLookup { get; set; }

        public string WorkProhibition => DisplaySums[(short)SummaryTypeId.WorkProhibition];

        public string AdditionNightWithTax => DisplaySums[(short)SummaryTypeId.AdditionNightWithTax];

        public string NightAdditionWithTax => DisplaySums[(short)SummaryTypeId.NightAdditionWithTax];

        #endregion Properties

        #region Methods

        public void CalculateAll()
        {
            // The tax type stays null when the schedule has no tax type ID, which leaves B, N and
            // jumper all false.
            var taxType = Parent.Parent.ZoneSchedule.TY_S_EmployeeTaxTypeID.HasValue
                ? Parent.Parent.Parent.DataRepository.TY_S_EmployeeTaxTypes[Parent.Parent.ZoneSchedule.TY_S_EmployeeTaxTypeID.Value]
                : null;
            IsTaxTypeB = taxType?.TaxType == "B";
            IsTaxTypeN = taxType?.TaxType == "N";
            IsJumper = taxType is not null && Parent.Parent.ZoneSchedule.IsJumper.GetValueOrDefault();
            IsActualBilling = Parent.Parent.ZoneSchedule.IsActualBilling.GetValueOrDefault();

            // Hours and day strokes are summed separately, and both start at zero for every sum
            // type so that ChangeSum and the output loop can index any key.
            var monthlySumsHolder = new Dictionary<short, double>();
            var monthlyDayStrokeSumsHolder = new Dictionary<short, double>();

            foreach (var sumTypeId in SumTypes.Keys)
            {
                monthlySumsHolder[sumTypeId] = 0;
                monthlyDayStrokeSumsHolder[sumTypeId] = 0;
            }

            // Stops at the first row past the limitation or discharge date, and no later row is
            // looked at.
            foreach (var dayItem in Parent.Parent.DayRows)
            {
                if (Parent.LimitationDate.HasValue && dayItem.Day.Day > Parent.LimitationDate.Value.Date)
                {
                    break;
                }
                if (Parent.DischargeDate.HasValue && dayItem.Day.Day > Parent.DischargeDate.Value.Date)
                {
                    break;
                }

                dayItem.CalculateBillingParts();

                // Becomes true once a tax-dependent rule with AutoHandleDay fires. After that,
                // only additional parts of the same day are counted.
                var autoHandleDayEncountered = false;
                // For tax type N with actual billing, day-rate rules outside the tax-dependent
                // branch add hours instead of day strokes.
                var handleOnlyDayStroke = IsTaxTypeN && IsActualBilling;

                // Per sum type, holds how much more this day may still subtract, starting at minus
                // the day's target hours.
                var dayAutoStrokeSumHolder = new Dictionary<short, double>();

                foreach (var part in dayItem.BillingParts)
                {
                    if (autoHandleDayEncountered && !part.IsAdditional)
                    {
                        continue;
                    }

                    // Days that are not calculated contribute only their additional parts.
                    if (!dayItem.IsCalculated && !part.IsAdditional)
                    {
                        continue;
                    }

                    var wageType = WageTypeLookup[part.WageType];

                    // Only rules for this wage type whose additional flag matches the part apply.
                    foreach (var rule in Parent.Parent.Parent.DataRepository.TY_S_WageTypes_SumTypes.Where(x => x.TY_S_WageTypeID == wageType.TY_S_WageTypeID && x.RefersToAdditionalSum == part.IsAdditional).ToList())
                    {
                        var sumType = SumTypes[rule.TY_S_SumTypeID];

                        // Night addition parts count toward night sums only when the rule's
                        // with-tax flag equals the part's.
                        if (part.WageType == WageType.NightAddition && sumType.IsNightSum && part.IsNightAdditionWithTax != rule.GrantNightAdditionWithTax)
                        {
                            continue;
                        }

                        if (IsJumper && sumType.DoNotCountForJumpers && dayItem.HoursTarget.HasValue)
                        {
                            continue;
                        }

                        var sumTypeId = rule.TY_S_SumTypeID;

                        // A rule whose Include is false subtracts: a 3-hour part gives -3 hours
                        // and -1 day stroke. Any other Include value adds.
                        var correctedHours = (rule.Include == false ? -1d : 1d) * part.Hours;
                        var correctedDayStroke = rule.Include == false ? -1d : 1d;

                        // On a public holiday with no target hours, no deviation and a positive
                        // substitute addition, the Holiday sum is never reduced.
                        if (part.DayType == DayType.PublicHoliday && !dayItem.HoursTarget.HasValue && !dayItem.TY_S_HoursRealDeviationID.HasValue && dayItem.SubstituteAddition.GetValueOrDefault() > 0 && sumTypeId == (short)SummaryTypeId.Holiday && correctedHours < 0)
                        {
                            continue;
                        }

                        // These rules are skipped on days with a deviation, and on public holidays
                        // with target hours where the holiday wage is not granted.
                        if (rule.OnlyHandleForNoDeviation)
                        {
                            if (dayItem.TY_S_HoursRealDeviationID.HasValue)
                            {
                                continue;
                            }

                            if (dayItem.DayType == DayType.PublicHoliday && dayItem.HoursTarget.HasValue && dayItem.PublicHolidayWageIsGranted == false)
                            {
                                continue;
                            }
                        }

                        // Subtracting additional rules ignore public-holiday parts whose related
                        // day is a different day from this row.
                        if (rule.Include == false && rule.RefersToAdditionalSum && rule.OnlyHandleForNoDeviation && part.DayType == DayType.PublicHoliday && part.RelatedDay != dayItem.Day.Day)
                        {
                            continue;
                        }

                        // Caps the total subtracted per sum type and day at the target hours. With
                        // a target of 8 and parts of -5, -5 and -2, the holder runs -8, then -3,
                        // then 0, and the day subtracts -5, -3 and 0.
                        if (correctedHours < 0 && dayItem.HoursTarget.HasValue)
                        {
                            if (!dayAutoStrokeSumHolder.ContainsKey(rule.TY_S_SumTypeID))
                            {
                                dayAutoStrokeSumHolder[rule.TY_S_SumTypeID] = dayItem.HoursTarget.Value * -1;
                            }

                            var currDayAutoStrokeSum = dayAutoStrokeSumHolder[rule.TY_S_SumTypeID];

                            correctedHours = Math.Max(correctedHours, currDayAutoStrokeSum);

                            if (correctedHours < 0 && correctedHours >= currDayAutoStrokeSum)
                            {
                                dayAutoStrokeSumHolder[rule.TY_S_SumTypeID] = Math.Min(0, currDayAutoStrokeSum - correctedHours);
                            }
                        }

                        // Tax-dependent rules add hours for tax type B or actual billing.
                        // Otherwise they take the day-rate path and may stop the day's remaining
                        // regular parts.
                        if (rule.DependsOnTaxType)
                        {
                            if (IsTaxTypeB || IsActualBilling)
                            {
                                if (rule.HandleHours)
                                {
                                    ChangeSum(ref monthlySumsHolder, sumTypeId, correctedHours);
                                    // Over-night parts under a rule granting night addition also
                                    // raise the NightAddition sum by the same hours.
                                    if (rule.GrantNightAdditionIfOverNight && part.IsOverNight)
                                    {
                                        ChangeSum(ref monthlySumsHolder, (short)SummaryTypeId.NightAddition, correctedHours);
                                    }
                                }
                            }
                            else
                            {
                                if (rule.HandleDayRate)
                                {
                                    if (!handleOnlyDayStroke && !IsJumper)
                                    {
                                        ChangeSum(ref monthlyDayStrokeSumsHolder, sumTypeId, correctedDayStroke);
                                    }
                                    else
                                    {
                                        ChangeSum(ref monthlySumsHolder, sumTypeId, correctedHours);
                                    }
                                }

                                if (rule.AutoHandleDay)
                                {
                                    autoHandleDayEncountered = true;
                                }
                            }
                        }
                        else if (rule.HandleHours)
                        {
                            ChangeSum(ref monthlySumsHolder, sumTypeId, correctedHours);
                        }
                        else if (rule.HandleDayRate)
                        {
                            if (!handleOnlyDayStroke && !IsJumper)
                            {
                                ChangeSum(ref monthlyDayStrokeSumsHolder, sumTypeId, correctedDayStroke);
                            }
                            else
                            {
                                ChangeSum(ref monthlySumsHolder, sumTypeId, correctedHours);
                            }
                        }
                    }
                }
            }

            // Turns each pair of totals into text. For example, 2 day strokes and 7.5 hours give
            // "2TS / 7.50". A sum with neither value above zero stays null.
            foreach (var sumType in SumTypes.Values)
            {
                var id = sumType.TY_S_SumTypeID;
                var hours = monthlySumsHolder[id];
                var days = monthlyDayStrokeSumsHolder[id];

                string value = null;

                if (days > 0)
                {
                    days = Math.Round(days, 2, MidpointRounding.AwayFromZero);
                    value = $"{days}TS";
                }

                if (hours > 0)
                {
                    hours = Math.Round(hours, 2, MidpointRounding.AwayFromZero);
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        value += " / ";
                    }
                    // The "0.00" format follows the current culture, so the decimal separator can
                    // differ between machines.
                    value += $"{hours:0.00}";
                }

                DisplaySums[id] = value;
                // Notifies by the sum type's Name, so a named property such as Hours refreshes
                // only where that Name equals the property name.
                RaisePropertyChanged(sumType.Name);
            }

            RaisePropertyChanged(nameof(IsJumper));
            RaisePropertyChanged(nameof(IsTaxTypeB));
        }

        /// <summary>
        /// Clamps the running total at zero after each change, so order matters: from 2, adding -5
        /// gives 0, and a following +3 gives 3, not 0.
        /// </summary>
        private void ChangeSum(ref Dictionary<short, double> targetSumHolder, short targetSumId, double correctedHours)
        {
            var afterCalculation = targetSumHolder[targetSumId] + correctedHours;
            if (afterCalculation < 0)
            {
                afterCalculation = 0;
            }
            targetSumHolder[targetSumId] = afterCalculation;
        }

        private void Initialize()
        {
            // SumTypes is the repository's own dictionary, not a copy.
            SumTypes = Parent.Parent.Parent.DataRepository.TY_S_SumTypes;
            DisplaySums = [];
            // Repository keys are cast to the WageType enum so that billing parts can look up
            // their wage type directly.
            WageTypeLookup = Parent.Parent.Parent.DataRepository.TY_S_WageTypes.ToDictionary(x => (WageType)x.Key, y => y.Value);
            foreach (var key in SumTypes)
            {
                var sumTypeId = key.Key;
                DisplaySums[sumTypeId] = null;
            }
        }

        #endregion Methods
    }
}
