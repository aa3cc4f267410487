/*
 * Drives an immediate employee announcement form. Initialize loads the lookup lists and the
 * current user's announcement history from the data repository, and OnSelected starts the form
 * with a blank employee. The SelectedEmployee setter keeps the shared object selector in step with
 * the employee in both directions, through a subscription to ObjectChanged that is removed and
 * re-added on every assignment. AddEmployeeCommand runs AddEmployee, which validates the
 * attachments and required fields, warns about an earlier announcement with the same name and asks
 * for confirmation before calling SaveAnnouncement. On success, SaveAnnouncement stores the
 * entity, requests the announcement mail and puts the new employee at the top of the history.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Forms.Helper;
using SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement;

namespace SOLVONEX.UI.Views.Modules.Forms.Views
{
    public class EmployeeAnnouncementViewVM : FormViewTypeVMBase
    {
        public const string NEW_EMPLOYEE_NAME = "<neuer Arbeitnehmer>";
        /// <summary>
        /// Backing field for SelectedEmployee; assign through the property so the object selector
        /// sync and the event subscription stay correct.
        /// </summary>
        private EmployeeItem _selectedEmployee;

        /// <summary>
        ///   Recycling constructor
        /// </summary>
        /// <param name="parent"></param>
        [SuppressMessage("ReSharper", "RedundantBaseConstructorCall")]
        public EmployeeAnnouncementViewVM(FormsViewVM parent)
            : base(parent)
        {
        }

        public DelegateCommand AddEmployeeCommand { get; set; }

        /// <summary>
        /// Created in Initialize and ordered newest first; SaveAnnouncement inserts at index 0 to
        /// keep that order.
        /// </summary>
        public ObservableCollection<E_Employees> AnnouncementHistory { get; private set; }

        /// <summary>
        /// Holds only the tax types that Initialize allows for announcements, not the full lookup
        /// table.
        /// </summary>
        public ObservableCollection<TY_S_EmployeeTaxTypes> EmployeeTaxTypes { get; set; }

        /// <summary>
        /// Created at declaration because Initialize appends to the existing instance with
        /// AddNewRange instead of assigning a new collection.
        /// </summary>
        public ObservableCollection<FileTypeItem> FileTypes { get; set; } = new ObservableCollection<FileTypeItem>();

        /// <summary>
        /// The selector belongs to the parent, so the ObjectChanged subscription made here is on
        /// the parent's shared instance.
        /// </summary>
        public ObjectSelectorVM ObjectSelectorVM => Parent.ObjectSelectorVM;

        /// <summary>
        ///   Der aktuell ausgewählte Arbeitnehmer
        /// </summary>
        public EmployeeItem SelectedEmployee
        {
            get => _selectedEmployee;
            set
            {
                // Detached first so that at most one handler is attached at a time;
                // OnSelectedEmployeeChanged re-attaches it only for a non-null employee. While it
                // is detached, any ObjectChanged raised by the selection steps below does not
                // reach ObjectSelectorVM_ObjectChanged.
                ObjectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;

                _selectedEmployee = value;

                if (_selectedEmployee != null)
                {
                    if (_selectedEmployee.C_ObjectID.IsNotNull())
                    {
                        // Flattens federal states, then companies, then objects, and takes the
                        // first object whose C_ObjectID equals the employee's.
                        var selectedObject = ObjectSelectorVM.FederalStates.SelectMany(x =>
                            x.Companies).SelectMany(x =>
                            x.Objects).FirstOrDefault(x =>
                            x.Child.C_ObjectID == _selectedEmployee.C_ObjectID.Value);

                        // When no object matches, the selector keeps its previous selection rather
                        // than being cleared.
                        if (selectedObject != null)
                            selectedObject.IsSelected = true;
                    }
                    else
                    {
                        ObjectSelectorVM.SelectedObject = null;
                    }
                }
                else
                    ObjectSelectorVM.SelectedObject = null;

                // Must run after the field is assigned, because it reads SelectedEmployee to
                // decide whether to subscribe.
                OnSelectedEmployeeChanged();

                RaisePropertyChanged(nameof(SelectedEmployee));
            }
        }

        public ObservableCollection<TY_COM_WorkUnits> WorkUnits { get; set; }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure with a warning; only the
        /// citizenship prompt lets the user go on despite a missing item.
        /// </summary>
        private void AddEmployee()
        {
            // An identity document is required for every employee, whatever the citizenship.
            var idCardWasAdded = HasFile(FileType.IdCard);

            if (!idCardWasAdded)
            {
                MessageBox.Show(
                    "Sie müssen eine beidseitige Kopie eines gültigen Ausweisdokuments anhängen (Personalausweises, Reisepass) und bei ausländischen Mitarbeitern die Papiere zum Thema Arbeits-/Aufenthaltserlaubnis!",
                    "Hinweis", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var visaWasAdded = HasFile(FileType.Visa);

            var visaAdditionWasAdded = HasFile(FileType.VisaAddition);


            // For non-German employees both Visa and VisaAddition must be attached; with a visa
            // but no addition the Yes/No prompt still appears, and any answer other than Yes
            // aborts.
            if (!SelectedEmployee.IsGermanCitizenship)
                if (!visaWasAdded || !visaAdditionWasAdded)
                {
                    if (MessageBox.Show(
                            "Sie haben keine Deutsche Staatsbürgerschaft eingetragen und entweder die Papiere zum Thema Arbeits- oder Aufenthaltserlaubnis nicht angegeben. Wollen Sie wirklich fortsetzen?",
                            "Warnung", MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                        MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

            if (string.IsNullOrWhiteSpace(SelectedEmployee.LastName))
            {
                MessageBox.Show("Sie müssen den Nachnamen angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmployee.FirstName))
            {
                MessageBox.Show("Sie müssen den Vornamen angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmployee.BirthName))
            {
                MessageBox.Show("Sie müssen den Geburtsnamen angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (SelectedEmployee.DateOfBirth.IsNull())
            {
                MessageBox.Show("Sie müssen den Geburtstag angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmployee.BirthCity))
            {
                MessageBox.Show("Sie müssen den Geburtsort angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmployee.BirthCountry))
            {
                MessageBox.Show("Sie müssen das Geburtsland angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (SelectedEmployee.C_ObjectID.IsNull())
            {
                MessageBox.Show(
                    "Sie müssen ein Objekt (Kostenstelle) auswählen, in dem der neue Arbeitnehmer eingesetzt werden soll!",
                    "Hinweis", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (SelectedEmployee.SelectedEmployeeTaxType.IsNull())
            {
                MessageBox.Show("Sie müssen Brutto/Netto auswählen!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (SelectedEmployee.DateOfWorkStart.IsNull())
            {
                MessageBox.Show("Sie müssen den Tag der Beschäftigungsaufnahme angeben!", "Hinweis", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // The birth fields were already checked one by one above, so in practice only a blank
            // address field, citizenship or gender reaches this combined message.
            if (SelectedEmployee.DateOfBirth.IsNull() ||
                string.IsNullOrWhiteSpace(SelectedEmployee.BirthCity) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.BirthCountry) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.BirthName) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.AddressCity) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.AddressStreet) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.AddressZipCode) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.Citizenship) ||
                string.IsNullOrWhiteSpace(SelectedEmployee.Gender))
            {
                MessageBox.Show("Sie müssen die vollständigen Informationen zu Geburt und Adresse angeben!", "Hinweis",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Runs only after every validation has passed, so the duplicate lookup always sees a
            // complete first and last name.
            var existingSameEmployee = FindEarlierAnnouncement();

            var shouldContinue = true;

            // Answering No sets shouldContinue to false, which also skips the final confirmation
            // below.
            if (existingSameEmployee.IsNotNull())
            {
                shouldContinue = MessageBox.Show(
                    $"Sie haben einen gleichnamigen Arbeitnehmer bereits am {existingSameEmployee.H_Created:dd.MM.yyyy} gemeldet. Möchten Sie die Sofortmeldung dennoch abschicken?",
                    "Achtung! Doppelte Sofortmeldung erkannt!", MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                                 MessageBoxResult.Yes;
            }

            // Because of the short-circuit, the final confirmation is shown only if there was no
            // duplicate or the user accepted the duplicate prompt.
            if (shouldContinue && MessageBox.Show("Möchten Sie die Sofortmeldung abschicken?", "Wirklich anlegen?",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Captured before the save so the result messages still name the saved entity
                // after SelectedEmployee is replaced at the end of the callback.
                var newEmployee = SelectedEmployee.Child;

                SaveAnnouncement(result =>
                {
                    if (result)
                    {
                        MessageBox.Show($"Die Sofortmeldung für '{newEmployee.LastName}, {newEmployee.FirstName}' ist erfoglreich abgeschlossen!", "Sofortmeldung erfolgreich!", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show($"Die Sofortmeldung für '{newEmployee.LastName}, {newEmployee.FirstName}' ist fehlgeschlagen!", "Sofortmeldung fehlgeschlagen!", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Runs on success and on failure alike, so the form is reset either way; the
                    // assignment goes through the setter, which repeats the selector sync and the
                    // resubscription.
                    SelectedEmployee = new EmployeeItem(this, new E_Employees());
                });
            }
        }

        /// <summary>
        /// An entry only counts if a file type is chosen and the file still exists on disk at the
        /// moment of saving. A path that was removed after attaching it does not satisfy the check.
        /// </summary>
        public bool HasFile(FileType fileType)
        {
            // The null-conditional skips entries that have no file type chosen instead of
            // throwing.
            return SelectedEmployee.Files.Any(x => x.SelectedFileType?.FileType == fileType && System.IO.File.Exists(x.Path));
        }

        /// <summary>
        /// Duplicates are matched on exact first and last name, and only among announcements
        /// created by the current user. Inactive records are included here, while the history
        /// list shows only active ones.
        /// </summary>
        public E_Employees FindEarlierAnnouncement()
        {
            // FirstOrDefault returns null when nothing matches; with several matches it returns
            // the first in the dictionary's value order, which is not necessarily the newest, so
            // the date shown in AddEmployee comes from that record.
            return Parent.DataService.DataRepository.E_Employees.Values.FirstOrDefault(x =>
                x.LastName == SelectedEmployee.LastName &&
                x.FirstName == SelectedEmployee.FirstName &&
                x.AddedByAnnouncement &&
                x.H_CreatedTokenID == Parent.StatusService.CurrentUser.U_UserID);
        }

        /// <summary>
        /// Writes the edited employee with its relation and files; completedAction gets the result
        /// of the save.
        /// </summary>
        public void SaveAnnouncement(Action<bool> completedAction)
        {
            // The wrapped entity is changed in place, so the stamps below are also visible through
            // SelectedEmployee.
            var newEmployee = SelectedEmployee.Child;

            // The creation time and user are set once here and copied onto every file entry below,
            // so they all share the same values.
            newEmployee.H_Created = DateTime.Now;
            newEmployee.H_CreatedTokenID = Parent.StatusService.CurrentUser.U_UserID;
            newEmployee.IsActive = true;
            newEmployee.IsApproved = false;
            // AddedByAnnouncement and H_CreatedTokenID are the fields that FindEarlierAnnouncement
            // and the history filter in Initialize match on.
            newEmployee.AddedByAnnouncement = true;
            newEmployee.U_EmployeeRelations.Add(new U_EmployeeRelations()
            {
                H_Created = DateTime.Now,
                H_CreatedTokenID = Parent.StatusService.CurrentUser.U_UserID,
                U_UserID = Parent.StatusService.CurrentUser.U_UserID,
                TY_U_EmployeeRelationTypeID = (short) EmployeeRelationType.EmployeeAnnouncement
            });

            // Applies the same existence test as HasFile; entries without a file type, or whose
            // file is gone, are skipped without a message. Each kept file is read fully into
            // memory, Base64-encoded, and its size is cast to int.
            foreach (var file in SelectedEmployee.Files)
                if (System.IO.File.Exists(file.Path) && file.SelectedFileType.IsNotNull())
                {
                    var encodedContents = Convert.ToBase64String(System.IO.File.ReadAllBytes(file.Path));

                    newEmployee.E_EmployeeFiles.Add(new E_EmployeeFiles()
                    {
                        TY_E_EmployeeFileTypeID = file.SelectedFileType.Id,
                        H_Created = newEmployee.H_Created,
                        H_CreatedTokenID = newEmployee.H_CreatedTokenID,
                        IsActive = true,
                        FileName = file.FileName,
                        FileSize = (int) file.FileSize,
                        E_EmployeeFileContents = new E_EmployeeFileContents()
                        {
                            FileContentBase64 = encodedContents
                        }
                    });
                }

            // Added to the context before SaveChanges; the repository's in-memory E_Employees
            // dictionary is updated only on success, keyed by the ID read after the save.
            Parent.DataService.DataRepository.Context.E_Employees.Add(newEmployee);
            // Called before the save result is known, so the item's change tracking is reset even
            // when saving fails.
            SelectedEmployee.AcceptChanges();
            Parent.DataService.DataRepository.SaveChanges(result =>
            {
                if (result)
                {
                    // The mail request is started without waiting for it, so completedAction runs
                    // whether or not the request has finished.
                    TaskHelper.ExecuteAsync(async () =>
                    {
                        await ServiceLocator.Current.GetInstance<IApiService>().PostRequest($"/Mail/sendEmployeeAnnouncement?employeeId={newEmployee.E_EmployeeID}");
                    });

                    Parent.DataService.DataRepository.E_Employees.Add(newEmployee.E_EmployeeID, newEmployee);
                    // Index 0 keeps the newest-first order that Initialize established.
                    AnnouncementHistory.Insert(0, newEmployee);
                }

                // Invoked for both outcomes, which lets AddEmployee report the result and reset
                // the form.
                completedAction(result);
            }, "Anlegen des neuen Arbeitnehmers.");
        }

        /// <summary>
        /// Builds the command and the lookup lists from the data repository; apart from FileTypes,
        /// each collection is a new instance filled from the repository values.
        /// </summary>
        protected override void Initialize()
        {
            AddEmployeeCommand = new DelegateCommand(AddEmployee);

            FileTypes.AddNewRange(Parent.DataService.DataRepository.TY_E_EmployeeFileTypes.Select(x =>
                new FileTypeItem()
                {
                    Id = x.Value.TY_E_EmployeeFileTypeID,
                    Name = x.Value.FileType
                }));

            EmployeeTaxTypes = new ObservableCollection<TY_S_EmployeeTaxTypes>();

            // Only Net and NetGross are offered for an announcement; the other tax types from the
            // repository are filtered out of EmployeeTaxTypes.
            var validTaxTypesForAnnouncement =
                new short[]
                {
                    (short) EmployeeTaxType.Net,
                    (short) EmployeeTaxType.NetGross
                };

            foreach (var type in Parent.DataService.DataRepository.TY_S_EmployeeTaxTypes.Values.Where(x =>
                validTaxTypesForAnnouncement.Contains(x.TY_S_EmployeeTaxTypeID)))
                EmployeeTaxTypes.Add(type);

            WorkUnits = new ObservableCollection<TY_COM_WorkUnits>();

            foreach (var unit in Parent.DataService.DataRepository.TY_COM_WorkUnits.Values)
                WorkUnits.Add(unit);

            AnnouncementHistory = new ObservableCollection<E_Employees>();

            // Unlike FindEarlierAnnouncement, the history includes only active records; it is
            // limited to the current user's announcements and sorted by creation time, newest
            // first.
            foreach (var employee in Parent.DataService.DataRepository.E_Employees.Values.Where(x => x.IsActive && x.AddedByAnnouncement && x.H_CreatedTokenID == Parent.StatusService.CurrentUser.U_UserID).OrderByDescending(x => x.H_Created))
            {
                AnnouncementHistory.Add(employee);
            }
        }

        /// <summary>
        /// Copies the chosen object's ID onto the employee being edited, which is what the
        /// C_ObjectID check in AddEmployee requires.
        /// </summary>
        private void ObjectSelectorVM_ObjectChanged(ObjectItem cObject, CompanyItem company,
            FederalStateItem federalState)
        {
            if (SelectedEmployee != null)
                SelectedEmployee.C_ObjectID = cObject.Child.C_ObjectID;
        }

        /// <summary>
        /// Each time this form type is selected, a blank employee replaces whatever was being
        /// edited.
        /// </summary>
        public override void OnSelected()
        {
            SelectedEmployee = new EmployeeItem(this, new E_Employees());
        }

        /// <summary>
        /// An override must keep this subscription, or picking an object will no longer update the
        /// employee; the setter has already detached the handler, so this leaves at most one
        /// attached.
        /// </summary>
        protected virtual void OnSelectedEmployeeChanged()
        {
            if (SelectedEmployee != null)
                ObjectSelectorVM.ObjectChanged += ObjectSelectorVM_ObjectChanged;
        }

        public void RefreshCommands()
        {

        }
    }
}
