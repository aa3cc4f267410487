/*
 * Totals hours and day rates per sum type over a zone schedule's day rows and exposes them as
 * display strings and tooltip protocols for binding. Initialize loads the sum types through the
 * Parent chain and seeds every display with null and every tooltip with the type's display name.
 * CalculateAll reads tax type, jumper and actual-billing settings from Parent and walks the day
 * rows up to a limitation or discharge date. It maps each billing part's wage type to sum types
 * and applies skip and cap rules. ChangeSum accumulates each value, clamping at zero and logging
 * each step; the results are then formatted and change notifications are raised.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ZoneScheduleSettingSums : BindableBase
    {
        public ZoneScheduleSettingSums(ZoneScheduleSettingsViewVM parent)
        {
            Parent = parent;
            Initialize();
        }

        /// <summary>
        /// Each display property reads a fixed sum-type ID (here 1); if that ID is not a key of the
        /// repository's sum types, the getter throws KeyNotFoundException.
        /// </summary>
        public string Addition => DisplaySums[1];
        public string AdditionDay => DisplaySums[2];
        public string AdditionDayToolTip => DisplaySumToolTips[2];
        public string AdditionHoliday => DisplaySums[3];
        public string AdditionHolidayToolTip => DisplaySumToolTips[3];
        public string AdditionNight => DisplaySums[4];
        public string AdditionNightToolTip => DisplaySumToolTips[4];
        public string AdditionSunday => DisplaySums[5];
        public string AdditionSundayToolTip => DisplaySumToolTips[5];
        public string AdditionToolTip => DisplaySumToolTips[1];
        public string Diseased => DisplaySums[6];
        public string DiseasedToolTip => DisplaySumToolTips[6];
        /// <summary>
        /// Keyed by sum-type ID. CalculateAll raises PropertyChanged with sumType.Name and
        /// sumType.Name + "ToolTip", so a property here only refreshes when its name equals that
        /// sum type's Name.
        /// </summary>
        public Dictionary<short, string> DisplaySums { get; set; }
        public Dictionary<short, string> DisplaySumToolTips { get; set; }
        public string Holiday => DisplaySums[7];
        public string HolidayProductive => DisplaySums[8];
        public string HolidayProductiveToolTip => DisplaySumToolTips[8];
        public string HolidayToolTip => DisplaySumToolTips[7];
        public string Hours => DisplaySums[9];
        public string HoursToolTip => DisplaySumToolTips[9];
        public string HoursTotal => DisplaySums[10];
        public string HoursTotalToolTip => DisplaySumToolTips[10];
        /// <summary>
        /// These four flags are reset at the start of each CalculateAll; of them, only IsJumper and
        /// IsTaxTypeB get a change notification.
        /// </summary>
        public bool IsActualBilling { get; set; }
        public bool IsJumper { get; set; }
        public bool IsTaxTypeB { get; set; }
        public bool IsTaxTypeN { get; set; }
        public string Leave => DisplaySums[11];
        public string LeaveAdditional => DisplaySums[12];
        public string LeaveAdditionalToolTip => DisplaySumToolTips[12];
        public string LeaveCompensation => DisplaySums[13];
        public string LeaveCompensationToolTip => DisplaySumToolTips[13];
        public string LeavePreviousYear => DisplaySums[14];
        public string LeavePreviousYearToolTip => DisplaySumToolTips[14];
        public string LeaveToolTip => DisplaySumToolTips[11];
        public string NightAddition => DisplaySums[15];
        public string NightAdditionToolTip => DisplaySumToolTips[15];
        public ZoneScheduleSettingsViewVM Parent { get; set; }
        /// <summary>
        /// Holds the repository's TY_S_SumTypes dictionary itself, since the reference is assigned
        /// rather than copied.
        /// </summary>
        public Dictionary<short, TY_S_SumTypes> SumTypes { get; set; }
        public string SundayAddition => DisplaySums[16];
        public string SundayAdditionToolTip => DisplaySumToolTips[16];
        public string WorkProhibition => DisplaySums[17];
        public string WorkProhibitionToolTip => DisplaySumToolTips[17];
        public string AdditionNightWithTax => DisplaySums[18];
        public string AdditionNightWithTaxToolTip => DisplaySumToolTips[18];
        public string NightAdditionWithTax => DisplaySums[19];
        public string NightAdditionWithTaxToolTip => DisplaySumToolTips[19];

        /// <summary>
        /// Every SumTypes key gets a zero hour total, a zero day-rate total and a protocol headed
        /// by its display name before any row is read. This lets ChangeSum and the final loop index
        /// the dictionaries without checks.
        /// </summary>
        public void CalculateAll()
        {
            // The string comparison is case-sensitive; with no selected tax type both flags are
            // false, and IsJumper is forced false as well.
            IsTaxTypeB = Parent.SelectedEmployeeTaxType?.TaxType == "B";
            IsTaxTypeN = Parent.SelectedEmployeeTaxType?.TaxType == "N";
            IsJumper = (Parent.SelectedEmployeeTaxType != null) && (Parent.IsJumper ?? false);
            // A null selection or a null flag counts as not actual billing.
            IsActualBilling = Parent.SelectedActualBilling?.IsActualBilling ?? false;
            var sumValues = new Dictionary<short, double>();
            var dayRateValues = new Dictionary<short, double>();
            var sumProtocols = new Dictionary<short, StringBuilder>();

            foreach (var sumType in SumTypes)
            {
                var tySumTypeId = sumType.Key;

                sumValues[tySumTypeId] = 0;
                dayRateValues[tySumTypeId] = 0;

                sumProtocols[tySumTypeId] = new();
                sumProtocols[tySumTypeId].AppendLine(sumType.Value.DisplayName);
            }

            // Both date checks use break, not continue, so the first row past either date ends the
            // walk and all rows after it are ignored whatever their date.
            foreach (var row in Parent.Parent.DayRows)
            {
                if (Parent.LimitationDate.HasValue)
                {
                    // Compares against the date part only; e.g. a limit of the 15th at 14:00 still
                    // includes the 15th and stops at the 16th.
                    if (row.Day.Day > Parent.LimitationDate.Value.Date)
                    {
                        break;
                    }
                }

                if (Parent.DischargeDate.HasValue)
                {
                    if (row.Day.Day > Parent.DischargeDate.Value.Date)
                    {
                        break;
                    }
                }

                // Recalculates the parts before they are read, as the summary dialog also does.
                row.CalculateBillingParts();

                var dayString = row.Day.Day.ToShortDateString();
                var holidayWasRewardedViaPublicHolidayWage = false;
                // For tax type N with actual billing, day-rate mappings add the part's hours
                // instead of one day rate.
                var publicHolidayWageOnlyForProductive = IsTaxTypeN && IsActualBilling;
                // Tracks the remaining negative allowance per sum-type ID and is recreated for
                // each row, so the cap from HoursTarget applies per day.
                var maxRewards = new Dictionary<short, double>();

                foreach (var part in row.BillingParts)
                {
                    // Set by an AutoHandleDay mapping; from then on, later non-additional parts of
                    // this day are skipped. Parts that were already processed stay counted, and
                    // the remaining mappings of the current part still run.
                    if (holidayWasRewardedViaPublicHolidayWage && !part.IsAdditional)
                    {
                        continue;
                    }

                    // Same filter as in the summary dialog: non-additional parts of uncalculated
                    // days are ignored.
                    if (!row.IsCalculated && !part.IsAdditional)
                    {
                        continue;
                    }

                    // The lookup throws if a part's wage type has no entry.
                    var wageType = Parent.Parent.Parent.WageTypeLookup[part.WageType];
                    // One wage type can feed several sum types; matching RefersToAdditionalSum
                    // keeps the mappings for additional parts apart from those for normal parts.
                    var wageTypesPerType = Parent.Parent.Parent.DataService.DataRepository.TY_S_WageTypes_SumTypes.Where(x => x.TY_S_WageTypeID == wageType.TY_S_WageTypeID && x.RefersToAdditionalSum == part.IsAdditional).ToList();
                    // The German text goes into the user-visible protocol; for indeterminate times
                    // it shows "-" and no end time.
                    var timeString = $"Zusatz: {(part.IsAdditional ? "Ja" : "Nein")}, Zeit: {(part.IsTimeIndeterminate ? "-" : part.TimeFromDisplay)}{(part.IsTimeIndeterminate ? "" : " bis " + part.TimeToDisplay + " Uhr")}";

                    foreach (var wageTypePerType in wageTypesPerType)
                    {
                        // Throws if a mapping refers to a sum-type ID that SumTypes does not
                        // contain.
                        var sumType = SumTypes[wageTypePerType.TY_S_SumTypeID];

                        // For night-addition parts, night sums accept only mappings whose with-tax
                        // flag equals the part's, so each such part feeds either the plain or the
                        // with-tax night sum.
                        if (part.WageType == Helper.WageType.NightAddition && sumType.IsNightSum && wageTypePerType.GrantNightAdditionWithTax != part.IsNightAdditionWithTax)
                        {
                            continue;
                        }

                        //Gibt es eine Leistungsart, die nicht für Sprungdienst anerkannt wird, davon sind welche an dem Tag?
                        if (IsJumper && sumType.DoNotCountForJumpers && row.HoursTarget != null)
                        {
                            continue;
                        }

                        var wageString = $"Typ: {wageType.DisplayName}, {timeString}";
                        var tySum = wageTypePerType.TY_S_SumTypeID;
                        // An Include of false flips the sign so the mapping subtracts; e.g. 8
                        // hours becomes -8 and the day rate becomes -1. An Include of null counts
                        // as adding.
                        var correctedHours = (wageTypePerType.Include == false ? -1 : 1) * part.Hours;
                        var correctedDayRate = wageTypePerType.Include == false ? -1 : 1;

                        if (part.DayType == SharedLibrary.Helper.DayType.PublicHoliday)
                        {
                            // Feiertag auf Montag zum Freiwunsch summieren, haben wir bereits bei den "richtigen" Stunden summiert
                            // Feiertag auf Montag zum Dienst: hat im Modell genau 0 Stunden
                            // B-Zivi Feiertag durch Springer:
                            // * 1. Stundenübertrag aus FW/Urlaub? haben wir bei den "richtigen" Stunden summiert. Also auslassen
                            // * 2. 7,5 Stunden

                            if (row.HoursTarget is null)
                            {
                                if (!row.TY_S_HoursRealDeviationID.HasValue)
                                {
                                    // On a public holiday with no target and no real-hours
                                    // deviation, a negative entry into sum 7 is skipped when a
                                    // positive substitute addition exists.
                                    if (row.SubstituteAddition is > 0 && tySum == 7 && correctedHours < 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // These mappings apply only when the row has no real-hours deviation. On a
                        // public holiday that has a target, they also require the holiday wage to
                        // be granted.
                        if (wageTypePerType.OnlyHandleForNoDeviation)
                        {
                            if (row.TY_S_HoursRealDeviationID.HasValue)
                            {
                                continue;
                            }

                            if (row.DayType == SharedLibrary.Helper.DayType.PublicHoliday && row.HoursTarget != null)
                            {
                                if (!row.PublicHolidayWageIsGranted)
                                {
                                    continue;
                                }
                            }
                        }

                        // Drops subtracting holiday mappings for additional sums when the part's
                        // related day differs from the row's day.
                        if (wageTypePerType.Include == false && wageTypePerType.RefersToAdditionalSum && wageTypePerType.OnlyHandleForNoDeviation && part.DayType == SharedLibrary.Helper.DayType.PublicHoliday && part.RelatedDay != row.Day.Day)
                        {
                            continue;
                        }

                        // Max. 7,5 TS Feiertag als Prämie bzw. max. 7,5 Std. Tageslohn
                        if (correctedHours < 0)
                        {
                            if (row.HoursTarget != null)
                            {
                                if (!maxRewards.ContainsKey(wageTypePerType.TY_S_SumTypeID))
                                {
                                    maxRewards[wageTypePerType.TY_S_SumTypeID] = row.HoursTarget.Value * -1;
                                }

                                var maxReward = maxRewards[wageTypePerType.TY_S_SumTypeID];
                                // Caps negatives per sum type and day. With HoursTarget 7.5, a
                                // first -5 passes and leaves -2.5 of allowance, a second -5 is cut
                                // to -2.5 and leaves 0, and any later negative becomes 0.
                                correctedHours = Math.Max(correctedHours, maxReward);
                                if (correctedHours < 0 && correctedHours >= maxReward) // Wenn in gleichen Tag mehrere Zuschläge sind, dann nicht noch mehr als das Maximum abziehen
                                {
                                    maxRewards[wageTypePerType.TY_S_SumTypeID] = Math.Min(0, maxReward - correctedHours);
                                }
                            }
                        }

                        // Tax-type-dependent mappings: for tax type B or actual billing, only hour
                        // mappings count. Otherwise, day-rate mappings count and AutoHandleDay
                        // marks the day as rewarded.
                        if (wageTypePerType.DependsOnTaxType)
                        {
                            // JumperB
                            if (IsTaxTypeB || IsActualBilling)
                            {
                                if (wageTypePerType.HandleHours)
                                {
                                    ChangeSum(false, dayString, wageString, ref sumValues, ref sumProtocols, tySum, correctedHours);
                                    // Overnight parts also add the same hours to sum 15, the one
                                    // behind NightAddition.
                                    if (wageTypePerType.GrantNightAdditionIfOverNight && part.IsOverNight)
                                    {
                                        ChangeSum(false, dayString, "Nachtzuschlag extra: " + wageString, ref sumValues, ref sumProtocols, 15, correctedHours);
                                    }
                                    continue;
                                }
                            }
                            else
                            {
                                if (wageTypePerType.HandleDayRate)
                                {
                                    // Normally adds one day rate (or minus one); when holiday wage
                                    // is only for productive work, or for jumpers, the part's
                                    // hours go to the hour totals instead.
                                    if (!publicHolidayWageOnlyForProductive && !IsJumper)
                                    {
                                        ChangeSum(true, dayString, wageString, ref dayRateValues, ref sumProtocols, tySum, correctedDayRate);
                                    }
                                    else
                                    {
                                        ChangeSum(false, dayString, wageString, ref sumValues, ref sumProtocols, tySum, correctedHours);
                                    }
                                }

                                // After this, later non-additional parts of the row are skipped at
                                // the top of the part loop.
                                if (wageTypePerType.AutoHandleDay)
                                {
                                    holidayWasRewardedViaPublicHolidayWage = true;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // Mappings that do not depend on the tax type: hours take precedence,
                            // so a mapping flagged for both hours and day rate only adds hours.
                            if (wageTypePerType.HandleHours)
                            {
                                ChangeSum(false, dayString, wageString, ref sumValues, ref sumProtocols, tySum, correctedHours);
                            }
                            else if (wageTypePerType.HandleDayRate)
                            {
                                if (!publicHolidayWageOnlyForProductive && !IsJumper)
                                {
                                    ChangeSum(true, dayString, wageString, ref dayRateValues, ref sumProtocols, tySum, correctedDayRate);
                                }
                                else
                                {
                                    ChangeSum(false, dayString, wageString, ref sumValues, ref sumProtocols, tySum, correctedHours);
                                }
                            }
                        }
                    }
                }
            }

            foreach (var sumType in SumTypes.Values)
            {
                var tySumTypeId = sumType.TY_S_SumTypeID;
                var sumValue = sumValues[tySumTypeId];
                var dayRateValue = dayRateValues[tySumTypeId];
                string display = null;

                // Only positive totals are shown. Since ChangeSum keeps totals at or above zero, a
                // zero total leaves the display null. E.g. 2 day rates and 15.5 hours show as "2TS
                // / 15.50", using the current culture's decimal separator.
                if (dayRateValue > 0)
                {
                    dayRateValue = Math.Round(dayRateValue, 2, MidpointRounding.AwayFromZero);
                    display = $"{dayRateValue}TS";
                }

                if (sumValue > 0)
                {
                    sumValue = Math.Round(sumValue, 2, MidpointRounding.AwayFromZero);
                    if (!string.IsNullOrWhiteSpace(display))
                    {
                        display += " / ";
                    }

                    display += $"{sumValue:0.00}";
                }

                DisplaySums[tySumTypeId] = display;

                // Each protocol starts with the display name plus a line break, so it differs from
                // the initial tooltip and the first run always raises the tooltip notification.
                var newToolTip = sumProtocols[tySumTypeId].ToString();

                // The tooltip notification is raised only when its text changed; the value
                // notification below is raised on every run.
                if (DisplaySumToolTips[tySumTypeId] != newToolTip)
                {
                    DisplaySumToolTips[tySumTypeId] = newToolTip;
                    RaisePropertyChanged(sumType.Name + "ToolTip");
                }

                // Bindings refresh only if the sum type's Name matches a property here, such as
                // Addition.
                RaisePropertyChanged(sumType.Name);
            }

            // IsTaxTypeN and IsActualBilling get no change notification.
            RaisePropertyChanged(nameof(IsJumper));
            RaisePropertyChanged(nameof(IsTaxTypeB));
        }

        /// <summary>
        /// Clamps after each step, so order matters: +5, then -8, then +4 gives 4 (5, then 0 marked
        /// corrected, then 4), while the plain sum would be 1. Each step appends a protocol line
        /// with the date, old sum, value, new sum, a correction note and the unit (TS for day
        /// rates, h for hours).
        /// </summary>
        private void ChangeSum(bool isDayRate, string dayString, string wageTypeString, ref Dictionary<short, double> targetSumHolder, ref Dictionary<short, StringBuilder> targetSumProtocol, short targetSumId, double correctedHours)
        {
            var sum = targetSumHolder[targetSumId];
            var didKorrect = false;

            var newSum = sum + correctedHours;
            if (newSum < 0)
            {
                didKorrect = true;
                newSum = 0;
            }

            targetSumHolder[targetSumId] = newSum;

            targetSumProtocol[targetSumId].AppendLine(string.Format("{0}: {1} + {2} = {3}{4} {5}  ({6})", dayString, sum, correctedHours, newSum, didKorrect ? " (korrigiert, keine negativen Stunden)" : "", isDayRate ? "TS" : "h", wageTypeString));
        }

        /// <summary>
        /// Runs from the constructor, so Parent.Parent.Parent must already reach the data service.
        /// Displays start null, leaving bound text empty until CalculateAll runs.
        /// </summary>
        private void Initialize()
        {
            SumTypes = Parent.Parent.Parent.DataService.DataRepository.TY_S_SumTypes;

            DisplaySums = new Dictionary<short, string>();
            DisplaySumToolTips = new Dictionary<short, string>();

            foreach (var sumType in SumTypes)
            {
                var key = sumType.Key;

                DisplaySums[key] = null;
                DisplaySumToolTips[key] = sumType.Value.DisplayName;
            }
        }
    }
}
