/*
 * Row view model for an employee record awaiting approval in the new-employees list. It copies the
 * name and number into editable properties and offers approve, delete and merge-into-duplicate
 * actions, each guarded by the parent's write access. Approving writes the edited fields back and
 * saves; deleting deactivates the record and saves; the duplicate flow opens a dialog that filters
 * the parent's shared DuplicateItems by search text and, after confirmation, moves this employee's
 * zone schedules to the chosen duplicate before saving. Each action changes the parent's lists
 * only after a successful save; a failed save shows a message box.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items
{
    public class EmployeeItem : BindableBase
    {
        private int? _employeeNumber;
        private string _firstName;
        private string _lastName;
        private string _searchText;
        private DuplicateItem _selectedDuplicateItem;

        public EmployeeItem(NewEmployeesViewVM parent, E_Employees employee)
        {
            Parent = parent;
            Employee = employee;
            Initialize();
        }

        public DelegateCommand AbortDuplicateCommand { get; set; }
        public DelegateCommand ApplyDuplicateCommand { get; set; }
        public DelegateCommand ApproveCommand { get; private set; }
        public DateTime CreatedDate => Employee.H_Created;
        /// <summary>
        /// Creation time formatted in the current culture with abbreviated weekday, day, full
        /// month, year and time, followed by the creator token text or "unbekannt" when the token
        /// id is missing or not found in U_Tokens.
        /// </summary>
        public string CreatedToken
        {
            get
            {
                var currentToken = Employee.H_CreatedTokenID;
                var result = Employee.H_Created.ToString("ddd. dd. MMMM yyyy, HH:mm");
                if (currentToken.HasValue && Parent.Parent.DataService.DataRepository.U_Tokens.ContainsKey(currentToken.Value))
                {
                    var token = Parent.Parent.DataService.DataRepository.U_Tokens[currentToken.Value];
                    return result + ", " + token;
                }
                else
                {
                    return result + ", unbekannt";
                }
            }
        }
        public string CreatedTokenToolTip
        {
            get
            {
                var currentToken = Employee.H_CreatedTokenID;
                // The same creator id is used as a key into U_Users; when found the user's last
                // and first name are appended in parentheses, otherwise the tooltip equals
                // CreatedToken.
                if (currentToken.HasValue && Parent.Parent.DataService.DataRepository.U_Users.ContainsKey(currentToken.Value))
                {
                    var user = Parent.Parent.DataService.DataRepository.U_Users[currentToken.Value];
                    return $"{CreatedToken} ({user.LastName}, {user.FirstName})";
                }
                else
                {
                    return CreatedToken;
                }
            }
        }
        public DelegateCommand DeleteCommand { get; set; }
        /// <summary>
        /// Records without a number show "keine AN-Nr." in place of it.
        /// </summary>
        public string DisplayName => $"{(Employee.EmployeeNumber.HasValue ? Employee.EmployeeNumber.Value.ToString() : "keine AN-Nr.")} - {Employee.LastName}, {Employee.FirstName}";
        public DelegateCommand DuplicateCommand { get; set; }
        /// <summary>
        /// This is the parent's collection, so the filter set in OnSearchTextChanged applies to the
        /// one default view shared by every row.
        /// </summary>
        public ObservableCollection<DuplicateItem> DuplicateItems => Parent.DuplicateItems;
        public E_Employees Employee { get; set; }
        public int? EmployeeNumber
        {
            get => _employeeNumber;
            set
            {
                // No equality check here: every set raises a notification, including the initial
                // copy in Initialize.
                _employeeNumber = value;
                RaisePropertyChanged(nameof(EmployeeNumber));
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }
        public NewEmployeesViewVM Parent { get; private set; }
        public string SearchText
        {
            get => _searchText;
            set
            {
                // The filter is rebuilt on every set, before the notification.
                _searchText = value;
                OnSearchTextChanged();
                RaisePropertyChanged(nameof(SearchText));
            }
        }
        public DuplicateItem SelectedDuplicateItem
        {
            get => _selectedDuplicateItem;
            set
            {
                _selectedDuplicateItem = value;
                // Apply needs a selection, so its enabled state is re-queried on every change.
                ApplyDuplicateCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(SelectedDuplicateItem));
            }
        }

        private void AbortDuplicate()
        {
            CloseDialog();
        }

        private void ApplyDuplicate()
        {
            // The dialog closes before the confirmation box, so answering No leaves it closed with
            // nothing changed.
            CloseDialog();

            // Also checked here although the command's can-execute already requires a selection.
            if (SelectedDuplicateItem != null)
            {
                if (MessageBox.Show("Wollen Sie den Arbeitnehmer wirklich ersetzen? Der doppelte Eintrag wird gelöscht.", "Wirklich ersetzen?", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // These edits are made in memory before the asynchronous chain starts and are
                    // written only by the saves below.
                    Employee.IsActive = false;
                    Employee.IsApproved = false;
                    Employee.H_LastUpdate = DateTime.Now;
                    Employee.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;

                    // Both ids are captured into locals so the query and callbacks use fixed
                    // values.
                    var employeeId = Employee.E_EmployeeID;
                    var targetEmployeeId = SelectedDuplicateItem.Employee.E_EmployeeID;

                    // Loads this employee's schedules through the context, reassigns each one to
                    // the target employee in the callback, then saves the data service and, inside
                    // that save's callback, the data repository.
                    Parent.Parent.DataService.ExecuteAsyncOperation(dataService =>
                    {
                        // load all schedules with employee id, that is going to be deleted
                        return dataService.Context.S_ZoneSchedules.Where(x => x.E_EmployeeID == employeeId).ToList();
                    }, result =>
                    {
                        foreach (var schedule in result.Result)
                        {
                            // assign schedule to target employee
                            schedule.E_EmployeeID = targetEmployeeId;
                        }

                        Parent.Parent.DataService.SaveChanges(saveSchedules =>
                        {
                            Parent.Parent.DataService.DataRepository.SaveChanges(saveSuccess =>
                            {
                                if (saveSuccess)
                                {
                                    // On success the replaced record leaves the repository and
                                    // this row leaves the unapproved list; on failure both stay,
                                    // with the in-memory changes still applied.
                                    Parent.Parent.DataService.DataRepository.E_Employees.Remove(employeeId);
                                    Parent.UnapprovedEmployees.Remove(this);
                                }
                                else
                                {
                                    MessageBox.Show("Bestätigen fehlgeschlagen.");
                                }
                            }, "Arbeitnehmer ersetzen durch " + SelectedDuplicateItem.DisplayName + "...", "SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items.EmployeeItem.ApplyDuplicate(Employee)");
                        }, "Speichern der Änderungen an den Stundenlisten.", "SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items.EmployeeItem.ApplyDuplicate(Schedules)");
                    }, true, "Lade bestehende Stundenlisten des zu ersetzenen Arbeitnehmers.", "SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items.EmployeeItem.ApplyDuplicate(Processing)");
                }
            }
        }

        private void ApproveEmployee()
        {
            // Approval and audit fields are set first; the audit token gets the current user's id.
            Employee.IsApproved = true;
            Employee.H_LastUpdate = DateTime.Now;
            Employee.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;

            // Let user correct text fields
            if (Employee.LastName != LastName && !string.IsNullOrWhiteSpace(LastName))
            {
                Employee.LastName = LastName;
            }
            if (Employee.FirstName != FirstName && !string.IsNullOrWhiteSpace(FirstName))
            {
                Employee.FirstName = FirstName;
            }

            // The number is copied whenever it differs, including clearing it to null, while blank
            // names are never written back.
            if (Employee.EmployeeNumber != EmployeeNumber)
            {
                Employee.EmployeeNumber = EmployeeNumber;
            }

            // On success the row leaves the unapproved list and the approved employee joins the
            // duplicate candidates offered by other rows' merge dialogs.
            Parent.Parent.DataService.DataRepository.SaveChanges(result =>
            {
                if (result)
                {
                    Parent.UnapprovedEmployees.Remove(this);
                    Parent.DuplicateItems.Add(new DuplicateItem(Employee));
                }
                else
                {
                    MessageBox.Show("Bestätigen fehlgeschlagen.");
                }
            }, "Arbeitnehmer bestätigen...", "SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items.EmployeeItem.ApproveEmployee()");
        }

        private void CloseDialog()
        {
            // Abort and apply both publish a close event with DialogResult true.
            Parent.Parent.Aggregator.GetEvent<PubSubEvent<SharedLibrary.Events.ICloseUserDialogEvent>>().Publish(new Dialogs.Events.CloseUserDialogEvent()
            {
                DialogResult = true
            });
        }

        private void DeleteEmployee()
        {
            if (MessageBox.Show("Wollen Sie den Arbeitnehmer wirklich löschen? Zuordnungen zu bestehnden Stundenlisten gehen verloren.", "Wirklich löschen?", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Deletion only clears the flags and saves; after a successful save the row and
                // the repository entry are removed.
                Employee.IsApproved = false;
                Employee.IsActive = false;
                Employee.H_LastUpdate = DateTime.Now;
                Employee.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;

                Parent.Parent.DataService.DataRepository.SaveChanges(result =>
                {
                    if (result)
                    {
                        Parent.UnapprovedEmployees.Remove(this);
                        Parent.Parent.DataService.DataRepository.E_Employees.Remove(Employee.E_EmployeeID);
                    }
                    else
                    {
                        MessageBox.Show("Löschen fehlgeschlagen.");
                    }
                }, "Arbeitnehmer löschen...", "SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items.EmployeeItem.DeleteEmployee()");
            }
        }

        private void DuplicateEmployee()
        {
            // Clearing the search first removes the shared filter, so the dialog opens with every
            // candidate listed.
            SearchText = null;
            // This row itself is passed in the dialog event.
            Parent.Parent.Aggregator.GetEvent<PubSubEvent<SharedLibrary.Events.IShowUserDialogEvent>>().Publish(new Dialogs.Events.ShowDuplicateEmployeeViewEvent(this));
        }

        private void Initialize()
        {
            ApproveCommand = new DelegateCommand(ApproveEmployee, () => Parent.HasUserWriteAccess);
            DeleteCommand = new DelegateCommand(DeleteEmployee, () => Parent.HasUserWriteAccess);
            DuplicateCommand = new DelegateCommand(DuplicateEmployee, () => Parent.HasUserWriteAccess);
            // Apply needs both a selected duplicate and write access; the SelectedDuplicateItem
            // setter re-queries it.
            ApplyDuplicateCommand = new DelegateCommand(ApplyDuplicate, () => SelectedDuplicateItem != null && Parent.HasUserWriteAccess);
            AbortDuplicateCommand = new DelegateCommand(AbortDuplicate, () => Parent.HasUserWriteAccess);
            // Editable copies start from the record; edits stay local until ApproveEmployee writes
            // them back.
            LastName = Employee.LastName;
            FirstName = Employee.FirstName;
            EmployeeNumber = Employee.EmployeeNumber;
        }

        private void OnSearchTextChanged()
        {
            // Empty or whitespace text removes the filter; otherwise a case-insensitive substring
            // match on DisplayName, e.g. " 12 " keeps every entry whose name contains "12".
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(DuplicateItems).Filter = null;
            }
            else
            {
                // A lowercased, trimmed copy is captured so the filter does not read SearchText
                // again later.
                var searchText = SearchText.ToLower().Trim();
                CollectionViewSource.GetDefaultView(DuplicateItems).Filter = item => ((DuplicateItem)item).DisplayName.ToLower().Contains(searchText);
            }
        }
    }
}
