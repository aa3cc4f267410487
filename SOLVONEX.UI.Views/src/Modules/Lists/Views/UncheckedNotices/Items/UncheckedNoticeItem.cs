using SOLVONEX.Modules.DataModel;

using Prism.Commands;
using Prism.Mvvm;

using System;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.UncheckedNotices.Items
{
    /// <summary>
    /// Item for unchecked notices
    /// </summary>
    public class UncheckedNoticeItem : BindableBase
    {
        private bool _isSelected;
        private bool _notesApplyNextMonth;

        /// <summary>
        /// The parent is needed before Initialize, as the command conditions read it.
        /// </summary>
        public UncheckedNoticeItem(UncheckedNoticesViewVM parent)
        {
            Parent= parent;
            Initialize();
        }

        #region Properties
        public C_Objects C_Object { get; set; }
        public C_WorkZones C_WorkZones { get; set; }

        /// <summary>
        /// The current month
        /// </summary>
        public DateTime CurrentMonth { get; set; }

        /// <summary>
        /// Gets the command for deleting the given item
        /// </summary>
        public DelegateCommand DeleteItemCommand { get; set; }
        /// <summary>
        /// Employee reference
        /// </summary>
        public SOLVONEX.Modules.DataModel.E_Employees Employee { get; set; }

        /// <summary>
        /// The displayname of the employee
        /// </summary>
        public string EmployeeNumber => Employee?.EmployeeNumber.ToString() ?? "-";

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Determines if the item is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Selection drives whether "delete selected" may run, so the parent command is
                // re-checked on every change.
                Parent.DeleteSelectedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Gets the command for navigating to the given item
        /// </summary>
        public DelegateCommand NavigateToObjectCommand { get; set; }

        /// <summary>
        /// Determines if the notes should be used next month
        /// </summary>
        public bool NotesApplyNextMonth
        {
            get { return _notesApplyNextMonth; }
            set
            {
                // Setting the same value does nothing, so no save is started.
                if (value == _notesApplyNextMonth)
                    return;

                _notesApplyNextMonth = value;
                RaisePropertyChanged(nameof(NotesApplyNextMonth));
                // Runs after the change is raised, so the saved value is always the newly shown
                // one.
                OnApplyNextMonthChanged();
            }
        }

        /// <summary>
        /// The Note
        /// </summary>
        public string Notice => S_ZoneSchedules.Notes;

        /// <summary>
        /// The parent view model
        /// </summary>
        public UncheckedNoticesViewVM Parent { get; set; }

        public S_ZoneSchedules S_ZoneSchedules { get; set; }
        /// <summary>
        /// Last update date
        /// </summary>
        public DateTime UpdatedDate => S_ZoneSchedules.H_LastUpdate ?? S_ZoneSchedules.H_Created;

        /// <summary>
        /// Last update token
        /// </summary>
        public string UpdatedToken => $"{UpdatedDate.ToString("ddd. dd. MMMM yyyy, HH:mm")}" +
            $"{(UpdateUser != null ? $", {UpdateUser.LoginName}" : ", unbekannt")}";

        /// <summary>
        /// The tooltip for the UpdateToken Label
        /// </summary>
        public string UpdatedTokenToolTip => UpdateUser != null ? $"{UpdatedToken} ({UpdateUser.LastName}, {UpdateUser.FirstName})" : UpdatedToken;

        /// <summary>
        /// Last update user reference
        /// </summary>
        public U_Users UpdateUser { get; set; }
        #endregion Properties
        /// <summary>
        /// Handles deletion of the given item
        /// </summary>
        private void DeleteItem()
        {
            if (MessageBox.Show("Möchten Sie die ausgewählte Notiz wirklich löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!",
             $"{C_Object.Name} Notiz löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                Parent.DeleteItems(new[] { this });
            }
        }

        /// <summary>
        /// Initializes the class
        /// </summary>
        private void Initialize()
        {
            DeleteItemCommand = new DelegateCommand(DeleteItem, () =>
            {
                // Checked once when the button asks; it is not re-checked when access changes
                // later.
                return Parent.Parent.UserAccessLevel != SharedLibrary.GlobalEnums.UserAccessLevel.ReadOnly
                     && Parent.HasUserWriteAccess;
            });
            NavigateToObjectCommand = new DelegateCommand(NavigateToObject);

            // Only set after the commands exist; until then, flag changes made by the object
            // initializer in the load never trigger a save.
            IsInitialized = true;
        }

        /// <summary>
        /// Handles navigation to the given object
        /// </summary>
        private void NavigateToObject()
        {
            // Opens the object and work zone for the month that was loaded, not for the month
            // currently chosen.
            Parent.Parent.NavigateToObject(C_Object.C_ObjectID, C_WorkZones.C_WorkZoneID, (short)CurrentMonth.Year, (short)CurrentMonth.Month);
        }

        /// <summary>
        /// Handles changes to the apply next month property
        /// </summary>
        private void OnApplyNextMonthChanged()
        {
            // Saves only for user changes; when ApplyNextMonth has already set the schedule, both
            // flags match and no second save happens.
            if (IsInitialized &&
                S_ZoneSchedules.NotesApplyNextMonth != NotesApplyNextMonth)
            {
                Parent.ApplyNextMonth(new[] { this }, NotesApplyNextMonth);
            }
        }
    }
}
