/*
 * Represents one printable billing segment of a scheduling day row. It holds the time range, the
 * hours with and without the break, the day and wage types, and flags for additional, overnight
 * and undetermined time. Only the owning row and the optional source addition detail are fixed at
 * construction; everything else is set afterwards. SplitReason builds a display label from the
 * overnight and tax flags.
 */
using System;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    public class BillingPartItem : BindableBase
    {
        public BillingPartItem(DayRowItem parent, S_DayAdditionDetails sourceAdditionDetailItem = null)
        {
            Parent = parent;
            // Stays null when the caller passes no addition detail.
            SourceAdditionDetailItem = sourceAdditionDetailItem;
        }

        public DayType DayType { get; set; }
        public double Hours { get; set; }
        public double HoursBreakIncluded { get; set; }
        public bool IsAdditional { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this flag.
        /// </summary>
        public bool IsNightAdditionWithTax { get; internal set; }
        public bool IsOverNight { get; set; }
        public bool IsTimeIndeterminate { get; set; }
        public DayRowItem Parent { get; }
        public DateTime RelatedDay { get; set; }
        public DateTime? TimeFrom { get; set; }
        public DateTime? TimeTo { get; set; }
        public WageType WageType { get; set; }
        public S_DayAdditionDetails SourceAdditionDetailItem { get; }

        /// <summary>
        /// Label for how an overnight part's surcharge is split: "-" when not overnight, "30%" as
        /// one rate, "25% + 5%" when the night addition carries tax.
        /// </summary>
        public string SplitReason
        {
            get
            {
                if (!IsOverNight)
                {
                    return "-";
                }

                // The tax flag matters only after the overnight check has passed. For example,
                // IsOverNight false with IsNightAdditionWithTax true still yields "-".
                if (!IsNightAdditionWithTax)
                {
                    return "30%";
                }

                return "25% + 5%";
            }
        }
    }
}
