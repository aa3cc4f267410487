/*
 * Wraps one employee entity (Child) in an editable view model for an employee announcement form,
 * holding a working copy of each field in private backing fields. Initialize creates the commands,
 * three default file slots and one validator per required field, then loads the working copy from
 * the entity through RejectChanges before marking the item initialized. Each setter stores its
 * value, re-runs its validator, asks EscalateChanges whether the parent should refresh its
 * commands, and raises change notification. AcceptChanges copies the working copy onto the tracked
 * entity only when no validator is Invalid and an object ID is set. HasChanges and RejectChanges
 * use that entity as the baseline.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.SharedLibrary;
using Prism.Commands;
using System.Windows;
using Prism.Events;

namespace SOLVONEX.UI.Views.Modules.Forms.Views
{
    /// <summary>
    /// Edits stay in this item until AcceptChanges; Child keeps the last accepted values. Parent
    /// supplies the lookup lists, the file types, the object selector and the RefreshCommands hook.
    /// </summary>
    public class EmployeeItem : ChildViewModel<EmployeeAnnouncementViewVM, E_Employees>
    {
        /// <summary>
        /// Initialize reads Parent.FileTypes and the parent's lookup lists, so the parent must
        /// already expose them when an item is built.
        /// </summary>
        public EmployeeItem(EmployeeAnnouncementViewVM parent, E_Employees child)
            : base(parent, child)
        {
            Initialize();
        }

        #region Properties
        /// <summary>
        /// Setters in this region share one order: store the value, re-run the field's validator,
        /// let EscalateChanges see the new value, then notify. The validator reads the value back
        /// through the getter, so the store has to come first.
        /// </summary>
        public string AddressCity
        {
            get { return _addressCity; }
            set
            {
                _addressCity = value;
                AddressCityValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(AddressCity));
            }
        }
        public string AddressStreet
        {
            get { return _addressStreet; }
            set
            {
                _addressStreet = value;
                AddressStreetValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(AddressStreet));
            }
        }
        /// <summary>
        /// CalculationGroup has no validator, so any value, including null or blank, is accepted
        /// and never blocks AcceptChanges.
        /// </summary>
        public string CalculationGroup
        {
            get { return _calculationGroup; }
            set
            {
                _calculationGroup = value;
                EscalateChanges();
                RaisePropertyChanged(nameof(CalculationGroup));
            }
        }
        public string AddressZipCode
        {
            get { return _addressZipCode; }
            set
            {
                _addressZipCode = value;
                AddressZipCodeValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(AddressZipCode));
            }
        }
        public string BirthCity
        {
            get { return _birthCity; }
            set
            {
                _birthCity = value;
                BirthCityValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(BirthCity));
            }
        }
        public string BirthCountry
        {
            get { return _birthCountry; }
            set
            {
                _birthCountry = value;
                BirthCountryValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(BirthCountry));
            }
        }
        public string BirthName
        {
            get { return _birthName; }
            set
            {
                _birthName = value;
                BirthNameValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(BirthName));
            }
        }

        /// <summary>
        /// Setting this to null also clears the parent's object selector if it still has a
        /// selection. A null ID makes AcceptChanges return false even when every validator passes.
        /// </summary>
        public int? C_ObjectID
        {
            get { return _c_ObjectID; }
            set
            {
                _c_ObjectID = value;
                if (!_c_ObjectID.HasValue && Parent.ObjectSelectorVM.SelectedObject != null)
                {
                    Parent.ObjectSelectorVM.SelectedObject = null;
                }
                EscalateChanges();
                RaisePropertyChanged(nameof(C_ObjectID));
            }
        }

        public string Citizenship
        {
            get { return _citizenship; }
            set
            {
                _citizenship = value;
                CitizenshipValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(Citizenship));
                // Citizenship is the one field whose change also re-checks the file items. Files
                // is created at its declaration, so it is already non-null when RejectChanges sets
                // Citizenship during Initialize.
                RefreshFileValidations();
            }
        }
        /// <summary>
        /// Calls UpdateValidation on every entry, including the ones AddFile appended; an empty
        /// list does nothing.
        /// </summary>
        void RefreshFileValidations()
        {
            foreach (var item in Files)
            {
                item.UpdateValidation();
            }
        }
        /// <summary>
        /// Each command is assigned in Initialize; null! only suppresses the nullable warning until
        /// then.
        /// </summary>
        public DelegateCommand ClearEmployeeTaxTypeCommand { get; set; } = null!;
        public DelegateCommand ClearGenderCommand { get; set; } = null!;
        public DelegateCommand ClearWorkUnitCommand { get; set; } = null!;
        public DelegateCommand AddFileCommand { get; set; } = null!;

        /// <summary>
        /// Built from the entity's creation timestamp and token ID, not from edited values, so it
        /// changes only when Child does.
        /// </summary>
        public string Created
        {
            get { return SOLVONEX.SharedLibrary.Helper.TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, SOLVONEX.SharedLibrary.Helper.TokenType.Created); }
        }
        /// <summary>
        /// Starts empty and receives three default entries in Initialize; AddFile appends more.
        /// HasChanges does not look at this list.
        /// </summary>
        public ObservableCollection<EmployeeAnnouncement.FileItem> Files { get; set; } = new();
        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                _dateOfBirth = value;
                DateOfBirthValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(DateOfBirth));
            }
        }
        public DateTime? DateOfWorkStart
        {
            get { return _dateOfWorkStart; }
            set
            {
                _dateOfWorkStart = value;
                DateOfWorkStartValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(DateOfWorkStart));
            }
        }

        /// <summary>
        /// Reads Child, not the working copy, so it shows accepted values only; AcceptChanges
        /// re-raises it. For EmployeeNumber 42 and names LAST and FIRST it yields "42 - LAST,
        /// FIRST"; a null number makes the text begin with " - ".
        /// </summary>
        public string DisplayName
        {
            get { return $"{Child.EmployeeNumber} - {Child.LastName}, {Child.FirstName}"; }
        }

        /// <summary>
        /// No validator, so a null number is accepted.
        /// </summary>
        public int? EmployeeNumber
        {
            get { return _employeeNumber; }
            set
            {
                _employeeNumber = value;
                EscalateChanges();
                RaisePropertyChanged(nameof(EmployeeNumber));
            }
        }

        /// <summary>
        /// Pass-through to the parent's shared list; RejectChanges looks up the selected tax type
        /// in it by ID.
        /// </summary>
        public ObservableCollection<TY_S_EmployeeTaxTypes> EmployeeTaxTypes { get { return Parent.EmployeeTaxTypes; } }
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                FirstNameValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(FirstName));
            }
        }
        /// <summary>
        /// LastNameValidator is declared with this one; the other validators are grouped at the end
        /// of the class. All are assigned in Initialize.
        /// </summary>
        public ValidationState<EmployeeItem> FirstNameValidator { get; set; }
        public string Gender
        {
            get { return _gender; }
            set
            {
                _gender = value;
                GenderValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(Gender));
            }
        }
        /// <summary>
        /// This setter runs no validator and does not call EscalateChanges; it only invokes the
        /// overridable OnIsApprovedChanged hook before notifying.
        /// </summary>
        public bool IsApproved
        {
            get { return _isApproved; }
            set
            {
                _isApproved = value;
                OnIsApprovedChanged();
                RaisePropertyChanged(nameof(IsApproved));
            }
        }
        /// <summary>
        /// False while Initialize loads values through the setters, so EscalateChanges stays quiet
        /// during loading. It is set true as the last step of Initialize.
        /// </summary>
        public bool IsInitialized { get; private set; }
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                LastNameValidator.Validate();
                EscalateChanges();
                RaisePropertyChanged(nameof(LastName));
            }
        }
        public ValidationState<EmployeeItem> LastNameValidator { get; set; }
        /// <summary>
        /// After validating, OnSelectedEmployeeTaxTypeChanged copies the ID into
        /// TY_S_EmployeeTaxTypeID before EscalateChanges runs, so HasChanges compares the new ID
        /// rather than the previous one.
        /// </summary>
        public TY_S_EmployeeTaxTypes SelectedEmployeeTaxType
        {
            get { return _selectedEmployeeTaxType; }
            set
            {
                _selectedEmployeeTaxType = value;
                SelectedEmployeeTaxTypeValidator.Validate();
                OnSelectedEmployeeTaxTypeChanged();
                EscalateChanges();
                RaisePropertyChanged(nameof(SelectedEmployeeTaxType));
            }
        }
        /// <summary>
        /// Same pattern without a validator: a null work unit is allowed and TY_COM_WorkUnitID
        /// becomes null.
        /// </summary>
        public TY_COM_WorkUnits SelectedWorkUnit
        {
            get { return _selectedWorkUnit; }
            set
            {
                _selectedWorkUnit = value;
                OnSelectedWorkUnitChanged();
                EscalateChanges();
                RaisePropertyChanged(nameof(SelectedWorkUnit));
            }
        }
        /// <summary>
        /// No validator; the value is stored and compared exactly as entered.
        /// </summary>
        public string SocialSecurityNumber
        {
            get { return _socialSecurityNumber; }
            set
            {
                _socialSecurityNumber = value;
                EscalateChanges();
                RaisePropertyChanged(nameof(SocialSecurityNumber));
            }
        }
        /// <summary>
        /// Plain properties with no notification, kept in step with the two selections by their
        /// change handlers. Their names match the entity's, which HasChanges relies on for
        /// comparison and the SetValues call in AcceptChanges relies on for copying by name.
        /// </summary>
        public short? TY_COM_WorkUnitID { get; set; }
        public short? TY_S_EmployeeTaxTypeID { get; set; }

        /// <summary>
        /// Built from the entity's last-update stamp and token ID, which AcceptChanges writes
        /// before raising this property.
        /// </summary>
        public string Updated
        {
            get { return SOLVONEX.SharedLibrary.Helper.TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, SOLVONEX.SharedLibrary.Helper.TokenType.Updated); }
        }

        public double? WorkingHoursPerUnit
        {
            get { return _workingHoursPerUnit; }
            set
            {
                _workingHoursPerUnit = value;
                EscalateChanges();
                RaisePropertyChanged(nameof(WorkingHoursPerUnit));
            }
        }
        public ObservableCollection<TY_COM_WorkUnits> WorkUnits { get { return Parent.WorkUnits; } }
        /// <summary>
        /// Backing fields for the working copy, filled from Child by RejectChanges during
        /// Initialize. The null-forgiving operators do not change the stored values.
        /// </summary>
        string _addressCity = null!;
        string _addressStreet = null!;
        string _addressZipCode = null!;
        string _birthCity = null!;
        string _birthCountry = null!;
        string _birthName = null!;
        int? _c_ObjectID = null!;
        string _citizenship = null!;
        DateTime? _dateOfBirth = null!;
        DateTime? _dateOfWorkStart = null!;
        int? _employeeNumber = null!;
        string _firstName = null!;
        string _gender = null!;
        bool _isApproved = false!;
        string _lastName = null!;
        TY_S_EmployeeTaxTypes _selectedEmployeeTaxType = null!;
        TY_COM_WorkUnits _selectedWorkUnit = null!;
        string _socialSecurityNumber = null!;
        double? _workingHoursPerUnit = null!;

        string _calculationGroup = null!;
        #endregion

        #region Public
        #region Methods
        /// <summary>
        /// Returns false without touching the entity if any of the thirteen validators is Invalid
        /// or C_ObjectID is null; any other validator state passes. On success the entity receives
        /// the working copy and an update stamp.
        /// </summary>
        public bool AcceptChanges()
        {
            if (FirstNameValidator.State != ValidationState<EmployeeItem>.Invalid
                && LastNameValidator.State != ValidationState<EmployeeItem>.Invalid
                && DateOfBirthValidator.State != ValidationState<EmployeeItem>.Invalid
                && BirthCityValidator.State != ValidationState<EmployeeItem>.Invalid
                && BirthCountryValidator.State != ValidationState<EmployeeItem>.Invalid
                && BirthNameValidator.State != ValidationState<EmployeeItem>.Invalid
                && AddressCityValidator.State != ValidationState<EmployeeItem>.Invalid
                && AddressStreetValidator.State != ValidationState<EmployeeItem>.Invalid
                && AddressZipCodeValidator.State != ValidationState<EmployeeItem>.Invalid
                && CitizenshipValidator.State != ValidationState<EmployeeItem>.Invalid
                && GenderValidator.State != ValidationState<EmployeeItem>.Invalid
                && DateOfWorkStartValidator.State != ValidationState<EmployeeItem>.Invalid
                && SelectedEmployeeTaxTypeValidator.State != ValidationState<EmployeeItem>.Invalid
                )
            {
                if (C_ObjectID != null)
                {
                    // EF copies by property name: each entity property takes the value of the
                    // same-named property on this item, so the selection ID properties reach the
                    // entity while view-only members are not written.
                    Parent.Parent.DataService.DataRepository.Context.Entry(Child).CurrentValues.SetValues(this);
                    // Local time plus the current user's ID; the Updated text is derived from
                    // these two stamps.
                    Child.H_LastUpdate = DateTime.Now;
                    Child.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;
                    // DisplayName and Updated read Child, so they must be re-raised once the
                    // entity has changed.
                    RaisePropertyChanged(nameof(DisplayName));
                    RaisePropertyChanged(nameof(Updated));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when any working value differs from Child. Selections are compared through their ID
        /// properties, and Files is not compared. Strings use ordinal equality, so a null on the
        /// entity and an empty string in the working copy count as a change.
        /// </summary>
        public bool HasChanges()
        {
            return !(
                FirstName == Child.FirstName
                && LastName == Child.LastName
                && EmployeeNumber == Child.EmployeeNumber
                && IsApproved == Child.IsApproved
                && TY_S_EmployeeTaxTypeID == Child.TY_S_EmployeeTaxTypeID
                && C_ObjectID == Child.C_ObjectID
                && DateOfWorkStart == Child.DateOfWorkStart && SocialSecurityNumber == Child.SocialSecurityNumber && BirthName == Child.BirthName
                && DateOfBirth == Child.DateOfBirth && BirthCity == Child.BirthCity && BirthCountry == Child.BirthCountry && AddressStreet == Child.AddressStreet && AddressCity == Child.AddressCity
                && AddressZipCode == Child.AddressZipCode && Citizenship == Child.Citizenship && Gender == Child.Gender
                && WorkingHoursPerUnit == Child.WorkingHoursPerUnit && TY_COM_WorkUnitID == Child.TY_COM_WorkUnitID
                && CalculationGroup == Child.CalculationGroup

                );
        }
        public void RejectChanges()
        {
            // Restores every field from Child through the public setters, so each validator
            // re-runs and notifications fire, just as for user input.
            LastName = Child.LastName;
            FirstName = Child.FirstName;
            EmployeeNumber = Child.EmployeeNumber;
            IsApproved = Child.IsApproved;
            C_ObjectID = Child.C_ObjectID;
            DateOfWorkStart = Child.DateOfWorkStart;
            SocialSecurityNumber = Child.SocialSecurityNumber;
            BirthName = Child.BirthName;
            DateOfBirth = Child.DateOfBirth;
            BirthCity = Child.BirthCity;
            BirthCountry = Child.BirthCountry;
            AddressCity = Child.AddressCity;
            AddressStreet = Child.AddressStreet;
            AddressZipCode = Child.AddressZipCode;
            Citizenship = Child.Citizenship;
            Gender = Child.Gender;
            WorkingHoursPerUnit = Child.WorkingHoursPerUnit;
            // This value is overwritten by the SelectedWorkUnit assignment below, which sets the
            // ID from the matched unit or to null.
            TY_COM_WorkUnitID = Child.TY_COM_WorkUnitID;
            CalculationGroup = Child.CalculationGroup;

            // TY_S_EmployeeTaxTypeID is not copied directly; this selection's setter derives it.
            // If the parent's list has no entry with the entity's ID, the selection and the ID
            // both become null. For an entity tax type ID of 3 that is missing from the list,
            // HasChanges would then return true right after loading.
            SelectedEmployeeTaxType = EmployeeTaxTypes.FirstOrDefault(x => x.TY_S_EmployeeTaxTypeID == Child.TY_S_EmployeeTaxTypeID);
            SelectedWorkUnit = WorkUnits.FirstOrDefault(x => x.TY_COM_WorkUnitID == Child.TY_COM_WorkUnitID);
        }
        #endregion
        #endregion

        #region Protected
        #region Methods
        /// <summary>
        /// Empty hook called from the IsApproved setter after the value is stored; a derived class
        /// can react here.
        /// </summary>
        protected virtual void OnIsApprovedChanged()
        {
        }
        #endregion
        #endregion

        #region Private
        #region Methods
        /// <summary>
        /// Command targets clear through the setters, so validation, ID sync and escalation run as
        /// for a user edit. A cleared tax type leaves its validator Invalid, which blocks
        /// AcceptChanges.
        /// </summary>
        void ClearEmployeeTaxType()
        {
            SelectedEmployeeTaxType = null;
        }
        void ClearGender()
        {
            // Clearing Gender likewise re-runs GenderValidator, which marks the null value
            // Invalid.
            Gender = null;
        }
        void ClearWorkUnit()
        {
            SelectedWorkUnit = null;
        }
        /// <summary>
        /// Refreshes the parent's commands only after Initialize has finished and only while the
        /// working copy differs from Child. An edit that brings every value back to the original
        /// does not trigger a refresh.
        /// </summary>
        void EscalateChanges()
        {
            if (IsInitialized && HasChanges())
            {
                Parent.RefreshCommands();
            }
        }
        /// <summary>
        /// Order matters here. The commands and default files come first. The validators must exist
        /// before RejectChanges, because every validated setter calls its validator. IsInitialized
        /// is set last, so the loading pass does not escalate.
        /// </summary>
        void Initialize()
        {
            ClearEmployeeTaxTypeCommand = new DelegateCommand(ClearEmployeeTaxType);
            ClearWorkUnitCommand = new DelegateCommand(ClearWorkUnit);
            ClearGenderCommand = new DelegateCommand(ClearGender);
            AddFileCommand = new DelegateCommand(AddFile);
            // Three default file slots, one per document type. If Parent.FileTypes has no entry of
            // a type, FirstOrDefault leaves that slot's SelectedFileType null.
            Files.Add(new EmployeeAnnouncement.FileItem(this) { SelectedFileType = Parent.FileTypes.FirstOrDefault(x => x.FileType == EmployeeAnnouncement.FileType.IdCard) });
            Files.Add(new EmployeeAnnouncement.FileItem(this) { SelectedFileType = Parent.FileTypes.FirstOrDefault(x => x.FileType == EmployeeAnnouncement.FileType.Visa) });
            Files.Add(new EmployeeAnnouncement.FileItem(this) { SelectedFileType = Parent.FileTypes.FirstOrDefault(x => x.FileType == EmployeeAnnouncement.FileType.VisaAddition) });
            // The validators share one pattern. The lambda checks its field on validate.Target and
            // sets State to Invalid with a message when the value is null, empty or whitespace.
            // Otherwise it sets Valid and clears the message.
            LastNameValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.LastName))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen einen Nachnamen eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            FirstNameValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.FirstName))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen einen Vornamen eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            BirthNameValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.BirthName))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen einen Geburtsnamen eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            // Date rules test HasValue only, so any date passes, whether past or future.
            DateOfBirthValidator = new(this, (validate) =>
            {
                {
                    if (!validate.Target.DateOfBirth.HasValue)
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen den Geburtstag eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            BirthCityValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.BirthCity))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen den Geburtsort eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            BirthCountryValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.BirthCountry))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen das Geburtsland eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            AddressCityValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.AddressCity))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen den Wohnort eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            AddressStreetValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.AddressStreet))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen die Straße eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            AddressZipCodeValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.AddressZipCode))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen die Postleitzahl eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            CitizenshipValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.Citizenship))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen die Staatsbürgerschaft eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            GenderValidator = new(this, (validate) =>
            {
                {
                    if (string.IsNullOrWhiteSpace(validate.Target.Gender))
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen das Geschlecht eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            DateOfWorkStartValidator = new(this, (validate) =>
            {
                {
                    if (!validate.Target.DateOfWorkStart.HasValue)
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen den Tag der Arbeitsaufnahme eintragen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = null;
                    }
                }
            });
            // This rule checks an object reference, so only null is Invalid. Unlike the other
            // rules, its Valid branch keeps a non-null message, a short label.
            SelectedEmployeeTaxTypeValidator = new(this, (validate) =>
            {
                {
                    if (validate.Target.SelectedEmployeeTaxType == null)
                    {
                        validate.State = ValidationState<EmployeeItem>.Invalid;
                        validate.Message = "Sie müssen Brutto/Netto auswählen.";
                    }
                    else
                    {
                        validate.State = ValidationState<EmployeeItem>.Valid;
                        validate.Message = "Brutto/Netto";
                    }
                }
            });
            // Loads the working copy from Child; the validators run here for the first time, so
            // every validated field has a state from construction onward.
            RejectChanges();
            IsInitialized = true;
        }

        /// <summary>
        /// Case is folded with ToLower. The result is true if the text contains "deutsch" anywhere
        /// or is exactly "de", "d" or "d.". For example "Deutschland" and "DE" give true, and "D "
        /// with a trailing space gives false. Null gives false through the null-conditional chain.
        /// </summary>
        public bool IsGermanCitizenship
        {
            get {
                return (Citizenship?.ToLower().Contains("deutsch") ?? false)
                        || Citizenship?.ToLower() == "de"
                        || Citizenship?.ToLower() == "d"
                        || Citizenship?.ToLower() == "d.";
            }

        }

        void OnSelectedEmployeeTaxTypeChanged()
        {
            // Keeps the ID property in step with the selection; a null selection gives a null ID.
            TY_S_EmployeeTaxTypeID = SelectedEmployeeTaxType == null ? null : SelectedEmployeeTaxType.TY_S_EmployeeTaxTypeID;
        }
        void OnSelectedWorkUnitChanged()
        {
            // Same sync for the work unit; RejectChanges relies on it to reset TY_COM_WorkUnitID
            // after the direct copy.
            TY_COM_WorkUnitID = SelectedWorkUnit == null ? null : SelectedWorkUnit.TY_COM_WorkUnitID;
        }
        void AddFile()
        {
            // Appends a slot whose file type is the FileTypes entry with Id 99, or null if there
            // is none. Each call adds another slot, and duplicates are not checked.
            Files.Add(new EmployeeAnnouncement.FileItem(this) { SelectedFileType = Parent.FileTypes.FirstOrDefault(x => x.Id == 99) });
        }
        #endregion
        #endregion

        #region Commands
        #endregion

        #region Properties
        #region Public
        /// <summary>
        /// These validators are assigned once in Initialize. The setters call Validate on them, and
        /// AcceptChanges reads their State.
        /// </summary>
        public ValidationState<EmployeeItem> GenderValidator { get; set; }
        public ValidationState<EmployeeItem> CitizenshipValidator { get; set; }
        public ValidationState<EmployeeItem> AddressZipCodeValidator { get; set; }
        public ValidationState<EmployeeItem> AddressCityValidator { get; set; }
        public ValidationState<EmployeeItem> AddressStreetValidator { get; set; }
        public ValidationState<EmployeeItem> SelectedEmployeeTaxTypeValidator { get; set; }
        public ValidationState<EmployeeItem> DateOfWorkStartValidator { get; set; }
        public ValidationState<EmployeeItem> BirthCityValidator { get; set; }
        public ValidationState<EmployeeItem> BirthNameValidator { get; set; }
        public ValidationState<EmployeeItem> DateOfBirthValidator { get; set; }
        public ValidationState<EmployeeItem> BirthCountryValidator { get; set; }
        #endregion
        #endregion
    }
}
