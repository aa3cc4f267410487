/*
 * Represents one month schedule as a row in a list of locked objects, showing its lock state and
 * offering commands to lock or unlock it or to open its object. Lock changes are handed to the
 * parent view model's ApplyItems with the parsed flag and this single row. Selection changes make
 * the parent's bulk apply command re-check whether it can run. Refresh clears the selection and
 * re-announces the lock state, which is computed from Schedule.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.LockedObjects.Items
{
    public class LockedObjectItem : BindableBase
    {
        private bool _isSelected;

        public LockedObjectItem(LockedObjectsViewVM parent)
        {
            Parent = parent;
            Initialize();
        }

        public DelegateCommand<string> ApplyItemCommand { get; set; }
        public C_Companies Company { get; set; }
        public DateTime CurrentMonth { get; set; }
        /// <summary>
        /// A null IsLocked counts as open.
        /// </summary>
        public bool IsLocked => Schedule.IsLocked == true;
        /// <summary>
        /// Indicates if row is selected or not
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // The setter always notifies, even when the value is unchanged, so the parent's
                // bulk command re-checks its enabled state on every assignment.
                Parent.ApplySelectedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        public string LockedDisplay
        {
            get
            {
                if (!IsLocked)
                {
                    return "Offen";
                }
                else
                {
                    return "Gesperrt";
                }
            }
        }
        public DelegateCommand NavigateToObjectCommand { get; set; }
        /// <summary>
        /// The constructor leaves Object null, so the caller must set it before
        /// NavigateToObjectCommand runs.
        /// </summary>
        public C_Objects Object { get; set; }
        public LockedObjectsViewVM Parent { get; set; }
        public S_MonthSchedules Schedule { get; set; }

        private void ApplyItem(string locked)
        {
            // The command parameter must be "True" or "False" (case-insensitive); any other value
            // makes bool.Parse throw.
            var result = bool.Parse(locked);
            Parent.ApplyItems(result, new[] { this });
        }

        private void Initialize()
        {
            // Division managers may never lock or unlock, even when they have
            // write access.
            ApplyItemCommand = new DelegateCommand<string>(ApplyItem, obj => Parent.Parent.UserAccessLevel != SharedLibrary.GlobalEnums.UserAccessLevel.DivisionManager && Parent.HasUserWriteAccess);
            NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
        }

        private void NavigateToObject()
        {
            // No work zone is passed, and year and month are cast to short, so a CurrentMonth in
            // March opens month 3.
            Parent.Parent.NavigateToObject(Object.C_ObjectID, null, (short)CurrentMonth.Year, (short)CurrentMonth.Month);
        }

        public void Refresh()
        {
            IsSelected = false;
            // IsLocked and LockedDisplay are computed from Schedule and never notify on their own,
            // so the view only picks up a changed lock flag through these calls.
            RaisePropertyChanged(nameof(IsLocked));
            RaisePropertyChanged(nameof(LockedDisplay));
        }
    }
}
