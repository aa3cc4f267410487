/*
 * Presents one substitution entry, backed by a DayRowItem, in a list. The text properties read the
 * day row on each access and show "-" when a value is missing or blank. The command jumps to the
 * work zone page that holds the row's zone. ApproveIfRequired approves the row and refreshes
 * ApproveDisplay.
 */
using Prism.Mvvm;
using Prism.Commands;
using Prism.Events;
using System;
using System.Linq;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    public class SubstituteItem : BindableBase
    {
        #region Constructors

        /// <summary>
        /// Initialize builds the command first, so the command exists even when dayRowItem is null.
        /// The display name is filled only when a day row is given.
        /// </summary>
        public SubstituteItem(DayRowItem dayRowItem)
        {
            DayRowItem = dayRowItem;

            Initialize();
        }

        #endregion

        #region Properties

        public DayRowItem DayRowItem { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Shows the short name of the selected actual-hours item, or "-" when none is selected.
        /// </summary>
        public string HoursReal
        {
            get
            {
                if (DayRowItem.SelectedHoursRealItem == null)
                    return "-";

                return DayRowItem.SelectedHoursRealItem.Child.ShortName;
            }
        }

        public string HoursReason
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(DayRowItem.HoursReason))
                    return DayRowItem.HoursReason;

                return "-";

            }
        }

        /// <summary>
        /// A target of 8 shows as 8 formatted by ToString, and a missing target shows as "-".
        /// </summary>
        public string HoursTarget
        {
            get
            {
                if (DayRowItem.HoursTarget.HasValue)
                    return DayRowItem.HoursTarget.Value.ToString();

                return "-";
            }
        }

        public bool IsHighlighted { get; set; }

        public bool IsRelated { get; set; }

        public DelegateCommand NavigateToWorkZoneCommand { get; set; }

        public string SubstituteAddition
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(DayRowItem.SubstituteAdditionDisplay))
                    return DayRowItem.SubstituteAdditionDisplay;

                return "-";

            }
        }

        public string SubstituteReason
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(DayRowItem.CustomSubstituteReason))
                    return DayRowItem.CustomSubstituteReason;

                return "-";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Approve runs only when the row still needs approval. ApproveDisplay depends on
        /// HasToBeApproved, so the change notification lets bound views show the new state.
        /// </summary>
        public void ApproveIfRequired()
        {
            if (DayRowItem.HasToBeApproved)
            {
                DayRowItem.Approve();
                RaisePropertyChanged("ApproveDisplay");
            }
        }

        #endregion

        #region Private

        private void Initialize()
        {
            NavigateToWorkZoneCommand = new DelegateCommand(NavigateToWorkZone);

            if (DayRowItem != null)
            {
                string jumper = DayRowItem.Parent.ZoneScheduleSettings.SelectedEmployee != null ? DayRowItem.Parent.ZoneScheduleSettings.SelectedEmployee.DisplayName : "-";
                // For zone number 12 with no employee selected in the zone settings, this gives "R
                // 12: -".
                DisplayName = String.Format("R {0}: {1}", DayRowItem.Parent.Child.Number, jumper);
            }
        }

        /// <summary>
        /// Takes the first page whose InnerPages contains this row's zone. CurrentPage is left
        /// alone when no page matches or that page is already current.
        /// </summary>
        private void NavigateToWorkZone()
        {
            WorkZonePage targetPage = DayRowItem.Parent.Parent.WorkZonePages.FirstOrDefault(x => x.InnerPages.Contains(DayRowItem.Parent.Child));

            if (targetPage != null && targetPage != DayRowItem.Parent.Parent.CurrentPage)
                DayRowItem.Parent.Parent.CurrentPage = targetPage;
        }

        #endregion

        /// <summary>
        /// Users with administrative access see "Ja" once no approval is pending and "Nein" while
        /// it is pending. All other users see "-".
        /// </summary>
        public string ApproveDisplay
        {
            get
            {
                if (DayRowItem.Parent.Parent.StatusService.HasUserAdministrativeAccess)
                {
                    if (!DayRowItem.HasToBeApproved)
                        return "Ja";

                    return "Nein";
                }

                return "-";
            }
        }
    }
}
