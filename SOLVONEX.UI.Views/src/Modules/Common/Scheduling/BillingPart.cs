using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using System;
using System.ComponentModel;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.Common.Scheduling
{
    public class BillingPart : Prism.Mvvm.BindableBase, IEditableObject
    {
        #region Properties

        public DayType DayType { get; set; }

        public double Hours { get; set; }

        public double HoursBreakIncluded { get; set; }

        public bool IsAdditional { get; set; }

        /// <summary>
        /// Display texts are German: "Ja" for additional parts, "Nein" otherwise.
        /// </summary>
        public string IsAdditionalDisplay => IsAdditional ? "Ja" : "Nein";

        public bool IsNightAdditionWithTax { get; set; }

        public bool IsOverNight { get; set; }

        public bool IsTimeIndeterminate { get; set; }

        public DateTime RelatedDay { get; set; }

        public DateTime? TimeFrom { get; set; }

        /// <summary>
        /// Formatted displays of From-DateTime
        /// </summary>
        public string TimeFromDisplay => TimeFrom?.ToString("HH:mm") ?? "-";

        public DateTime? TimeTo { get; set; }

        /// <summary>
        /// Formatted displays of To-DateTime
        /// </summary>
        public string TimeToDisplay => TimeTo?.ToString("HH:mm") ?? "-";

        public WageType WageType { get; set; }

        public string WageTypeDisplay
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Just fulfilling the interface IEditableObject - no method implementation needed.
        /// For DataGrid editing the (previously saved) original values can be
        /// </summary>
        public void BeginEdit() { return; }

        /// <summary>
        /// Just fulfilling the interface IEditableObject - no method implementation needed.
        /// For DataGrid editing the (previously saved) original values can be restored.
        /// </summary>
        public void CancelEdit() { return; }

        /// <summary>
        /// Just fulfilling the interface IEditableObject - no method implementation needed.
        /// For DataGrid editing the current values can be saved.
        /// </summary>
        public void EndEdit() { return; }

        /// <summary>
        /// Throws KeyNotFoundException when the dictionary has no entry for the numeric WageType
        /// value.
        /// </summary>
        public void RefreshWageType(System.Collections.Generic.Dictionary<short, TY_S_WageTypes> wageTypes)
        {
            WageTypeDisplay = wageTypes[(short)WageType].DisplayName;
            // The suffix applies only to overnight night additions without tax from NewTaxModeDay
            // on; the display is rebuilt from the dictionary first, so repeated calls never stack
            // the suffix.
            if (WageType==WageType.NightAddition && IsOverNight && !IsNightAdditionWithTax && RelatedDay >= SOLVONEX.UI.Views.Modules.Scheduling.SchedulingViewVM.NewTaxModeDay)
            {
                WageTypeDisplay += " (St./SV frei)";
            }
        }
        #endregion Methods
    }
}
