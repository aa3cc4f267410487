using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Helper;

using System;
using System.ComponentModel;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.UnapprovedItems
{
    /// <summary>
    /// Item with basic description about changes on employement data
    /// </summary>
    public class UnapprovedItem : BindableBase
    {
        private bool _isSelected;

        public UnapprovedItem(UnapprovedItemsViewVM parent, S_DaySchedules daySchedule)
        {
            DaySchedule = daySchedule;
            Parent = parent;
            Initialize();
        }

        #region Properties
        /// <summary>
        /// Gets the command for approving a change
        /// </summary>
        public DelegateCommand ApproveItemCommand { get; set; }
        public int C_ObjectID { get; set; }
        public int C_WorkZoneID { get; set; }
        /// <summary>
        /// Readable Description of the customer
        /// </summary>
        public string Customer { get; set; }
        /// <summary>
        /// Date item reference
        /// </summary>
        public S_DaySchedules DaySchedule { get; set; }
        /// <summary>
        /// Readable description of the edit token
        /// </summary>
        public string EditToken => TokenHelper.GetTokenString(DaySchedule.H_LastUpdate, DaySchedule.H_LastUpdateTokenID, TokenType.Updated);
        /// <summary>
        /// The Tooltip for the EditToken Label
        /// </summary>
        public string EditTokenToolTip
        {
            get
            {
                if (DaySchedule.H_LastUpdateTokenID != null &&
                    Parent.Parent.DataService.DataRepository.U_Users.ContainsKey(DaySchedule.H_LastUpdateTokenID.Value))
                {
                    U_Users user = Parent.Parent.DataService.DataRepository.U_Users[DaySchedule.H_LastUpdateTokenID.Value];

                    return $"{EditToken} ({user.LastName}, {user.FirstName})";
                }
                else
                {
                    return EditToken;
                }
            }
        }
        /// <summary>
        /// Readable employee description
        /// </summary>
        public string Employee { get; set; }
        /// <summary>
        /// Determines if the item is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                Parent.ApproveSelectedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Gets the command for navigating to the given item
        /// </summary>
        public DelegateCommand NavigateToWorkZoneCommand { get; set; }
        /// <summary>
        /// Readable description of the cost unit
        /// </summary>
        public string Object { get; set; }

        /// <summary>
        /// The parent view model
        /// </summary>
        public UnapprovedItemsViewVM Parent { get; set; }

        /// <summary>
        /// Reable description of the Real working hours
        /// </summary>
        public string RealHours
        {
            get
            {
                if (DaySchedule.TY_S_HoursRealDeviationID == null)
                {
                    return string.Empty;
                }

                // Throws if the deviation id is not found in the parent's deviation types.
                return Parent.DeviationTypes[DaySchedule.TY_S_HoursRealDeviationID.Value].ShortName;
            }
        }
        /// <summary>
        /// Readable description of the Real working hours additon
        /// </summary>
        public string RealHoursAddtion => DaySchedule.SubstituteAddition?.ToString() ?? string.Empty;
        /// <summary>
        /// Readable description of the real work-hours reason
        /// </summary>
        public string Reason => DaySchedule.SubstituteReason;
        /// <summary>
        /// Readable description of the target work hours
        /// </summary>
        public string TargetHours => DaySchedule.HoursTarget?.ToString() ?? "-";
        /// <summary>
        /// Readable description of the work zone
        /// </summary>
        public string WorkZone { get; set; }
        #endregion Properties
        /// <summary>
        /// Handles approving the given changes
        /// </summary>
        private void ApproveItem()
        {
            // The approval stamp is set before saving, so the saved change carries the approving
            // user and time.
            SetApprovalToken();

            Parent.DataService.SaveChanges((completed) =>
            {
                // The item is only removed from the list when the save succeeded; on failure it
                // stays and can be approved again.
                if (completed)
                {
                    if (Parent?.UnapprovedItems != null)
                    {
                        Parent.UnapprovedItems.Remove(this);
                        // Clearing the parent turns the approve command off and makes a later
                        // SetApprovalToken do nothing.
                        Parent = null;
                    }
                }
            }, "Freigeben der Änderung", $"{nameof(SOLVONEX)}.{nameof(UI)}.{nameof(Views)}.{nameof(Modules)}.{nameof(Lists)}.{nameof(Views)}." +
             $"{nameof(UnapprovedItems)}.{nameof(UnapprovedItem)}.{nameof(ApproveItem)}()");
        }

        /// <summary>
        /// Initializes the class
        /// </summary>
        private void Initialize()
        {
            NavigateToWorkZoneCommand = new DelegateCommand(NavigateToWorkZone);
            ApproveItemCommand = new DelegateCommand(ApproveItem, () =>
            {
                // Returns false once the item is detached after approval.
                return Parent?.HasUserWriteAccess ?? false;
            });

            // Shows "-" when the schedule has no employee or the employee is not in the
            // repository.
            if (DaySchedule.S_ZoneSchedule.E_EmployeeID != null &&
                Parent.DataService.DataRepository.E_Employees.ContainsKey(DaySchedule.S_ZoneSchedule.E_EmployeeID.Value))
            {
                SOLVONEX.Modules.DataModel.E_Employees employee = Parent.DataService.DataRepository.E_Employees[DaySchedule.S_ZoneSchedule.E_EmployeeID.Value];

                Employee = $"{employee.LastName}, {employee.FirstName} ({employee.EmployeeNumber})";
            }
            else
            {
                Employee = "-";
            }
        }

        /// <summary>
        /// Saves object, zone, month and year into the settings first, so the scheduling view opens
        /// at this work zone when the menu changes.
        /// </summary>
        private void NavigateToWorkZone()
        {
            var settingsService = Parent.Parent.Settings;

            settingsService.LastWorkZone = C_WorkZoneID;
            settingsService.LastObject = C_ObjectID;
            settingsService.LastMonth = Parent.MonthSelectorVM.SelectedMonth.Month;
            settingsService.LastYear = Parent.MonthSelectorVM.SelectedYear;

            ChangeMenuRequest request = new ChangeMenuRequest
            {
                RequestedMenu = "SchedulingView"
            };

            Parent.Parent.Aggregator.GetEvent<PubSubEvent<IChangeMenuRequest>>()
                    .Publish(request);
        }

        /// <summary>
        /// Does nothing after the item has been detached by a successful approval.
        /// </summary>
        public void SetApprovalToken()
        {
            if (Parent != null)
            {
                DaySchedule.H_ApprovalDate = System.DateTime.Now;
                DaySchedule.H_ApprovalTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;
            }
        }
    }
}
