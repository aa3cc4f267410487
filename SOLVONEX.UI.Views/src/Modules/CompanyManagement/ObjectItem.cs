/*
 * Holds the editable state of one object record in the company tree and writes it back to the
 * stored C_Objects entity. When the selected tab is initialized, RejectChanges loads the edit
 * properties from Child. The editable setters call EscalateChanges so the ancestor at
 * Parent.Parent.Parent can refresh its commands. HasChanges compares the edits against Child, and
 * AcceptChanges copies them into the entity, moves the item to another company if needed and
 * stamps the update. Work zones show a placeholder until the expanded tab loads them, and the
 * relationship, holiday and craft type items are accepted or rejected together with the object.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    /// <summary>
    /// Represents a company tree item view model.
    /// </summary>
    public class ObjectItem : CompanyItemViewModel<CompanyItem, C_Objects>, IModifiableCompanyItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectItem"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="child">The child value.</param>
        public ObjectItem(CompanyItem parent, C_Objects child) : base(CompanyItemTypes.Object, parent, child)
        {
            InitTree(); // Remember: InitTree must be called from the derived class constructor!
        }

        /// <summary>
        /// Initializes tree item.
        /// </summary>
        private void InitTree()
        {
            // The count comes from the repository rather than from WorkZones, because WorkZones
            // holds at most the placeholder until the expanded tab is initialized.
            RefreshWorkzoneCount();

            // Only objects with at least one work zone get the placeholder, so objects with zero
            // work zones show no expand arrow.
            if (WorkZonesCount > 0)
            {
                // Add child placeholder to generate lazy loading arrow.
                WorkZones.Add(new WorkZoneItem(this, new C_WorkZones { Number = "0", Description = "Wird geladen..." }));
            }
        }

        #region Public methods

        /// <summary>
        /// Counts repository work zones whose C_ObjectID equals this object's, then raises
        /// DisplayName because the count is part of that text.
        /// </summary>
        public void RefreshWorkzoneCount()
        {
            WorkZonesCount = Parent.Parent.Parent.DataService.DataRepository.C_WorkZones.Values.Count(x => x.C_ObjectID == Child.C_ObjectID);
            OnPropertyChanged(new PropertyChangedEventArgs("DisplayName"));
        }
        #endregion Public methods

        #region Public Properties

        /// <summary>
        /// Assigning this directly raises no change notification, so DisplayName only shows a new
        /// count after RefreshWorkzoneCount or another DisplayName notification.
        /// </summary>
        public int WorkZonesCount { get; set; }
        /// <summary>
        /// Holds the company the object will belong to after saving; it is set from
        /// SelectedCompanyItem and compared with Child.C_CompanyID in HasChanges and AcceptChanges.
        /// </summary>
        private int C_CompanyID { get; set; }

        /// <summary>
        /// Gets the central user relationship management view model.
        /// </summary>
        public ObjectRelationShipManagementViewVM CentralUserRelationShipManagementViewVM
        {
            get => _centralUserRelationShipManagementViewVM;
            private set => SetProperty(ref _centralUserRelationShipManagementViewVM, value);
        }

        /// <summary>
        /// The clear work unit command.
        /// </summary>
        public DelegateCommand ClearWorkUnitCommand
        {
            get => _clearWorkUnitCommand;
            private set => SetProperty(ref _clearWorkUnitCommand, value);
        }

        /// <summary>
        /// Gets the companies.
        /// </summary>
        public List<CompanyItem> Companies => Parent.Parent.Parent.FederalStates.SelectMany(x => x.Companies).ToList();

        /// <summary>
        /// Gets or sets the cost unit.
        /// </summary>
        public int CostUnit
        {
            get => _costUnit;
            // Unlike the other editable properties, this setter has no equality check, so every
            // assignment revalidates, escalates and raises a change, including RejectChanges
            // writing back the stored value.
            set
            {
                _costUnit = value;
                // CostUnitValidator is null until InitializeSelected creates it, so earlier
                // assignments skip validation.
                CostUnitValidator?.Validate();
                EscalateChanges();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the cost unit validator.
        /// </summary>
        public ValidationState<ObjectItem> CostUnitValidator { get; private set; }

        /// <summary>
        /// Gets the created.
        /// </summary>
        public string Created => TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);

        /// <summary>
        /// Starts as the field's collection, which may hold the loading placeholder, and is
        /// replaced as a whole by InitializeExpanded; the setter raises the change so bindings see
        /// the new instance.
        /// </summary>
        public ObservableCollection<WorkZoneItem> WorkZones
        {
            get
            {
                return _workZones;
            }
            private set
            {
                SetProperty(ref _workZones, value);
            }
        }

        /// <summary>
        /// Gets the devision manager relationship management view model.
        /// </summary>
        public ObjectRelationShipManagementViewVM DevisionManagerRelationShipManagementViewVM
        {
            get => _devisionManagerRelationShipManagementViewVM;
            private set => SetProperty(ref _devisionManagerRelationShipManagementViewVM, value);
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public override string DisplayName => $"{Child.CostUnit} - {Child.Name} ({WorkZonesCount})";

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // The validator reads the Name property, so it runs in the callback after the new
                // value has been stored.
                SetProperty(ref _name, value, () =>
                {
                    NameValidator?.Validate();
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Returns the ancestor's collection itself, which RejectChanges searches by ID to restore
        /// the stored work unit.
        /// </summary>
        public ObservableCollection<SOLVONEX.Modules.DataModel.TY_COM_WorkUnits> WorkUnits
        {
            get
            {
                return Parent.Parent.Parent.WorkUnits;
            }
        }

        /// <summary>
        /// Gets the object name validator.
        /// </summary>
        public ValidationState<ObjectItem> NameValidator { get; private set; }

        /// <summary>
        /// Gets the read only user relationship management view model.
        /// </summary>
        public ObjectRelationShipManagementViewVM ReadOnlyUserRelationShipManagementViewVM
        {
            get => _readOnlyUserRelationShipManagementViewVM;
            private set => SetProperty(ref _readOnlyUserRelationShipManagementViewVM, value);
        }

        /// <summary>
        /// Gets or sets the s_ craft type i d.
        /// </summary>
        public int? S_CraftTypeID { get; set; }

        /// <summary>
        /// Gets or sets the selected company item.
        /// </summary>
        public CompanyItem SelectedCompanyItem
        {
            get => _selectedCompanyItem;
            set
            {
                // OnSelectedCompanyItemChanged copies the company ID of the selection, and
                // AcceptChanges performs the actual move when that ID differs from the stored one.
                SetProperty(ref _selectedCompanyItem, value, () =>
                {
                    OnSelectedCompanyItemChanged();
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets or sets the selected object default craft type.
        /// </summary>
        public CraftTypeItem SelectedObjectDefaultCraftType
        {
            get => _selectedObjectDefaultCraftTypeItem;
            set
            {
                // OnSelectedObjectDefaultCraftTypeChanged stores the selected item's
                // S_CraftTypeID, or null for no selection.
                SetProperty(ref _selectedObjectDefaultCraftTypeItem, value, () =>
                {
                    OnSelectedObjectDefaultCraftTypeChanged();
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets or sets the selected work unit.
        /// </summary>
        public TY_COM_WorkUnits SelectedWorkUnit
        {
            get => _selectedWorkUnit;
            set
            {
                // OnSelectedWorkUnitChanged derives TY_COM_WorkUnitID from the selection, which is
                // the only way that ID changes outside RejectChanges.
                SetProperty(ref _selectedWorkUnit, value, () =>
                {
                    OnSelectedWorkUnitChanged();
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whether to summarize work zones for report as one.
        /// </summary>
        public bool SummarizeWorkZonesForReport
        {
            get => _summarizeWorkZonesForReport;
            set
            {
                SetProperty(ref _summarizeWorkZonesForReport, value, () =>
                {
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets or sets the t y_ co m_ federal state i d.
        /// </summary>
        public short? TY_COM_FederalStateID
        {
            get => _TY_COM_FederalStateID;
            set
            {
                // Changing the object's own federal state resynchronizes SpecialHolidays; while
                // the value is null, RefreshSpecialHolidays falls back to the state read from
                // Parent.Parent.Child.
                SetProperty(ref _TY_COM_FederalStateID, value, () =>
                {
                    OnTY_COM_FederalStateIDChanged();
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets the t y_ co m_ work unit i d.
        /// </summary>
        public short? TY_COM_WorkUnitID { get; private set; }

        /// <summary>
        /// Gets the updated.
        /// </summary>
        public string Updated => TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated);

        /// <summary>
        /// Gets or sets the working hours per unit.
        /// </summary>
        public double? WorkingHoursPerUnit
        {
            get => _workingHoursPerUnit;
            set
            {
                SetProperty(ref _workingHoursPerUnit, value, () =>
                {
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether actual billing is the default.
        /// </summary>
        public bool IsDefaultActualBilling
        {
            get => _isDefaultActualBilling;
            set
            {
                SetProperty(ref _isDefaultActualBilling, value, () =>
                {
                    EscalateChanges();
                });
            }
        }

        /// <summary>
        /// RefreshSpecialHolidays keeps this list in sync instead of replacing it, so holiday items
        /// that stay valid after a federal state change keep their pending edits.
        /// </summary>
        public ObservableCollection<SpecialHolidayItem> SpecialHolidays { get; private set; } = new ObservableCollection<SpecialHolidayItem>();
        /// <summary>
        /// InitializeSelected fills this list with one item per craft type known to the ancestor.
        /// </summary>
        public ObservableCollection<CraftTypeItem> CraftTypes { get; private set; } = new ObservableCollection<CraftTypeItem>();

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Accepts the changes.
        /// </summary>
        /// <returns>
        /// True if the changes are accepted, false otherwise.
        /// </returns>
        public bool AcceptChanges()
        {
            // Returns false before the selected tab is initialized, when any relationship view
            // model is missing or when no target company is selected, because the steps below
            // dereference all of them.
            if (!IsSelectedInitialized || DevisionManagerRelationShipManagementViewVM is null || CentralUserRelationShipManagementViewVM is null || ReadOnlyUserRelationShipManagementViewVM is null || SelectedCompanyItem is null)
            {
                return false;
            }

            // A validator in the Invalid state blocks the save before anything is copied into the
            // entity.
            if (NameValidator?.State == ValidationState<ObjectItem>.Invalid || CostUnitValidator?.State == ValidationState<ObjectItem>.Invalid)
            {
                return false;
            }

            // Both values are captured before SetValues overwrites Child, because afterwards Child
            // would already hold the edited values.
            bool shouldUpdateActualBilling = Child.IsDefaultActualBilling != IsDefaultActualBilling;
            int oldCompanyID = Child.C_CompanyID;

            // SetValues copies each property of this view model whose name matches an entity
            // property into the entry's current values, so the edit properties must keep the
            // entity's property names.
            Parent.Parent.Parent.DataService.DataRepository.Context.Entry(Child).CurrentValues.SetValues(this);

            // SetValues copies the private C_CompanyID too, so the move is detected against the
            // company captured before it.
            if (C_CompanyID != oldCompanyID)
            {
                Child.C_CompanyID = C_CompanyID;

                //Replace object item in company tree item
                Parent.Objects.Remove(this);
                // Parent is reassigned before the index update, so every Parent.Parent.Parent
                // below is reached through the new company.
                Parent = SelectedCompanyItem;
                SelectedCompanyItem.Objects.Add(this);

                // ObjectsByCompany maps a company ID to its objects. The entity leaves the old
                // company's list if that list exists and joins the new one, which is created on
                // first use: moving from company 5 to company 9 when 9 has no list yet creates an
                // entry for 9 holding only this object.
                if (Parent.Parent.Parent.ObjectsByCompany.TryGetValue(oldCompanyID, out List<C_Objects> objects))
                {
                    objects.Remove(Child);
                }

                if (!Parent.Parent.Parent.ObjectsByCompany.TryGetValue(C_CompanyID, out List<C_Objects> objects2))
                {
                    objects2 = (Parent.Parent.Parent.ObjectsByCompany[C_CompanyID] = new List<C_Objects>());
                }

                objects2.Add(Child);
            }

            // The update stamp is written on every accept that passes the guards, even when only
            // child items changed.
            Child.H_LastUpdate = DateTime.Now;
            Child.H_LastUpdateTokenID = Parent.Parent.Parent.StatusService.CurrentUser.U_UserID;

            // These are raised after the copy and the stamp, so DisplayName and Updated read the
            // new entity values.
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Updated");

            // Only items that report changes are accepted; the same pattern repeats for the other
            // two relationship lists, the holidays and the craft types.
            foreach (var relationshipItem in DevisionManagerRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.AcceptChanges();
                }
            }

            foreach (var relationshipItem in CentralUserRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.AcceptChanges();
                }
            }

            foreach (var relationshipItem in ReadOnlyUserRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.AcceptChanges();
                }
            }

            foreach (var holiday in SpecialHolidays)
            {
                if (holiday.HasChanges)
                {
                    holiday.AcceptChanges();
                }
            }

            foreach (var craftType in CraftTypes)
            {
                if (craftType.HasChanges)
                {
                    craftType.AcceptChanges();
                }
            }

            // Current-month schedules are adjusted only when the default actual-billing flag
            // changed in this save.
            if (shouldUpdateActualBilling)
            {
                ApplyActualBillingToCurrentMonthSchedules();
            }

            // Returns true even if the schedule update failed, because
            // ApplyActualBillingToCurrentMonthSchedules logs its exceptions and does not rethrow
            // them.
            return true;
        }

        /// <summary>
        /// Sets IsActualBilling to the object's new default on this object's zone schedules for the
        /// current month and year whose flag differs, limited to employees whose tax type ID is 2
        /// or 3.
        /// </summary>
        private void ApplyActualBillingToCurrentMonthSchedules()
        {
            // The start time is kept only to report the elapsed time in the log message.
            var startedAt = DateTime.Now;

            try
            {
                // ToList runs the query before the loop, so the flag is assigned on the loaded
                // schedule entities.
                var affectedSchedules = Parent.Parent.Parent.DataService.Context.S_ZoneSchedules
                    .Where(x =>
                        x.IsActualBilling != IsDefaultActualBilling &&
                        x.S_MonthSchedule.Year == DateTime.Now.Year &&
                        x.S_MonthSchedule.Month == DateTime.Now.Month &&
                        x.S_MonthSchedule.C_ObjectID == Child.C_ObjectID &&
                        (x.E_Employee.TY_S_EmployeeTaxTypeID == 2 || x.E_Employee.TY_S_EmployeeTaxTypeID == 3))
                    .ToList();

                foreach (var schedule in affectedSchedules)
                {
                    schedule.IsActualBilling = IsDefaultActualBilling;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the object ID and the elapsed time and is not
                // rethrown, so a failure here does not fail AcceptChanges.
                Parent.Parent.Parent.Logger.LogError(
                    ex,
                    "ObjectItem.ApplyActualBillingToCurrentMonthSchedules failed for {ObjectId} after {Duration}",
                    Child.C_ObjectID,
                    DateTime.Now - startedAt);
            }
        }

        /// <summary>
        /// Tells the parents to update their commands.
        /// </summary>
        public void EscalateChanges()
        {
            // Commands are refreshed on every change, so a value brought back to its stored state
            // disables saving again.
            if (IsSelectedInitialized)
            {
                Parent.Parent.Parent.RefreshCommands();
            }
        }

        /// <summary>
        /// Determines whether this instance has changes.
        /// </summary>
        /// <returns>
        /// True if there are changes, false otherwise.
        /// </returns>
        public bool HasChanges()
        {
            // Before the selected tab is initialized nothing can have been edited, so false is
            // returned.
            if (!IsSelectedInitialized || DevisionManagerRelationShipManagementViewVM is null || CentralUserRelationShipManagementViewVM is null || ReadOnlyUserRelationShipManagementViewVM is null)
            {
                return false;
            }

            // Each edit property is compared with the stored entity, and child items count as
            // changes when any of them reports one; the C_CompanyID comparison covers a pending
            // company move.
            return (Name != Child.Name || CostUnit != Child.CostUnit || TY_COM_FederalStateID != Child.TY_COM_FederalStateID || TY_COM_WorkUnitID != Child.TY_COM_WorkUnitID ||
WorkingHoursPerUnit != Child.WorkingHoursPerUnit || SummarizeWorkZonesForReport != Child.SummarizeWorkZonesForReport || S_CraftTypeID != Child.S_CraftTypeID || DevisionManagerRelationShipManagementViewVM.RelationshipItems.Any(x => x.HasChanges) || CentralUserRelationShipManagementViewVM.RelationshipItems.Any(x => x.HasChanges) || ReadOnlyUserRelationShipManagementViewVM.RelationshipItems.Any(x => x.HasChanges) || SpecialHolidays.Any(x => x.HasChanges) || C_CompanyID != Child.C_CompanyID || IsDefaultActualBilling != Child.IsDefaultActualBilling || CraftTypes.Any(x => x.HasChanges));
        }

        /// <summary>
        /// Rejects the changes.
        /// </summary>
        public void RejectChanges()
        {
            // Before initialization there are no edits or child items to reset.
            if (!IsSelectedInitialized || DevisionManagerRelationShipManagementViewVM is null || CentralUserRelationShipManagementViewVM is null || ReadOnlyUserRelationShipManagementViewVM is null)
            {
                return;
            }

            // Each assignment goes through its setter, so the validators rerun and EscalateChanges
            // fires along the way.
            Name = Child.Name;
            CostUnit = Child.CostUnit;
            WorkingHoursPerUnit = Child.WorkingHoursPerUnit;
            TY_COM_FederalStateID = Child.TY_COM_FederalStateID;
            // The ID is restored before SelectedWorkUnit because the lookup below uses it; when
            // the selection changes, OnSelectedWorkUnitChanged derives the ID from the selection
            // again.
            TY_COM_WorkUnitID = Child.TY_COM_WorkUnitID;
            SummarizeWorkZonesForReport = Child.SummarizeWorkZonesForReport;
            // The current parent is the stored company, so selecting it resets C_CompanyID and
            // cancels a pending move.
            SelectedCompanyItem = Parent;
            IsDefaultActualBilling = Child.IsDefaultActualBilling;
            SelectedWorkUnit = WorkUnits.FirstOrDefault(x => x.TY_COM_WorkUnitID == TY_COM_WorkUnitID);
            // This lookup needs CraftTypes to be filled already; InitializeSelected populates it
            // before calling RejectChanges.
            SelectedObjectDefaultCraftType = CraftTypes.FirstOrDefault(x => x.CraftType.S_CraftTypeID == Child.S_CraftTypeID);

            foreach (var relationshipItem in DevisionManagerRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.RejectChanges();
                }
            }

            foreach (var relationshipItem in CentralUserRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.RejectChanges();
                }
            }

            foreach (var relationshipItem in ReadOnlyUserRelationShipManagementViewVM.RelationshipItems)
            {
                if (relationshipItem.HasChanges)
                {
                    relationshipItem.RejectChanges();
                }
            }

            foreach (var holiday in SpecialHolidays)
            {
                if (holiday.HasChanges)
                {
                    holiday.RejectChanges();
                }
            }

            foreach (var craftType in CraftTypes)
            {
                if (craftType.HasChanges)
                {
                    craftType.RejectChanges();
                }
            }
        }

        /// <summary>Raised when the corresponding property is changed.</summary>
        protected virtual void OnSelectedWorkUnitChanged()
        {
            // A cleared selection, for example from ClearWorkUnitCommand, leaves the object
            // without a work unit ID.
            if (SelectedWorkUnit == null)
            {
                TY_COM_WorkUnitID = null;

                return;
            }

            TY_COM_WorkUnitID = SelectedWorkUnit.TY_COM_WorkUnitID;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Bound through ClearWorkUnitCommand; clearing the selection nulls TY_COM_WorkUnitID
        /// through OnSelectedWorkUnitChanged and escalates the change.
        /// </summary>
        private void ClearWorkUnit()
        {
            SelectedWorkUnit = null;
        }

        /// <summary>
        /// Initializes the "Selected" tab.
        /// </summary>
        protected override void InitializeSelected()
        {
            // The command, the relationship view models and the validators are created here rather
            // than in the constructor, and until then AcceptChanges, HasChanges and RejectChanges
            // return early.
            ClearWorkUnitCommand = new DelegateCommand(ClearWorkUnit);
            DevisionManagerRelationShipManagementViewVM = new ObjectRelationShipManagementViewVM(this, RelationshipTypes.DivisionManagerToObjects);
            CentralUserRelationShipManagementViewVM = new ObjectRelationShipManagementViewVM(this, RelationshipTypes.CentralUserToObjects);
            ReadOnlyUserRelationShipManagementViewVM = new ObjectRelationShipManagementViewVM(this, RelationshipTypes.ReadOnlyUserToObjects);
            // For example, a Name of only spaces is Invalid and gets the message, while any
            // non-blank Name is Valid and clears the message.
            NameValidator = new ValidationState<ObjectItem>(this, (ValidationState<ObjectItem> validate) =>
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    validate.State = ValidationState<ObjectItem>.Invalid;
                    validate.Message = "Sie müssen einen gültigen Objektnamen eintragen";
                    return;
                }

                validate.State = ValidationState<ObjectItem>.Valid;
                validate.Message = null;
            });
            CostUnitValidator = new ValidationState<ObjectItem>(this, (ValidationState<ObjectItem> validate) =>
            {
                // A cost unit of 0 or below is Invalid; for example, 0 fails and 1 passes.
                if (CostUnit <= 0)
                {
                    validate.State = ValidationState<ObjectItem>.Invalid;
                    validate.Message = "Sie müssen eine gültige Kostenstelle eintragen";

                    return;
                }
                validate.State = ValidationState<ObjectItem>.Valid;
                validate.Message = null;
            });

            // Objects without an entry in ObjectCraftTypes get an empty list, so every craft type
            // item is built with a null link record.
            var craftTypesForObject = Parent.Parent.Parent.ObjectCraftTypes.TryGetValue(Child.C_ObjectID, out var result) ? result : new List<C_Objects_CraftTypes>();

            // Each craft type of the ancestor gets a CraftTypeItem, paired with this object's link
            // record for that type when one exists.
            foreach (var craftType in Parent.Parent.Parent.CraftTypes)
            {
                var objectCrafts = craftTypesForObject.FirstOrDefault(x => x.S_CraftTypeID == craftType.S_CraftTypeID);
                CraftTypes.Add(new CraftTypeItem(this, craftType, objectCrafts));
            }

            // Loads the edit properties from Child, and must follow the craft type loop because it
            // picks the default craft type from CraftTypes.
            RejectChanges();

            // Fills SpecialHolidays even when RejectChanges did not trigger a refresh through the
            // federal state setter.
            RefreshSpecialHolidays();
        }

        /// <summary>
        /// Initializes the expanded tab.
        /// </summary>
        protected override void InitializeExpanded()
        {
            // A fresh collection is built, so the placeholder added by InitTree disappears when
            // WorkZones is replaced.
            ObservableCollection<WorkZoneItem> workZoneItems = new ObservableCollection<WorkZoneItem>();

            if (Parent.Parent.Parent.WorkZonesByObject.TryGetValue(Child.C_ObjectID, out List<C_WorkZones> workZones))
            {
                // Numbers are padded with zeros to five characters so they sort numerically as
                // strings: "3" becomes "00003" and sorts before "12" as "00012"; numbers longer
                // than five characters stay unpadded.
                foreach (var workZone in workZones.OrderBy(x => x.Number.PadLeft(5, '0')))
                {
                    workZoneItems.Add(new WorkZoneItem(this, workZone));
                }
            }

            // Any later add or remove in the work zone list calls Refresh on this item.
            workZoneItems.CollectionChanged += (_, _) => Refresh();

            WorkZones = workZoneItems;
        }

        /// <summary>
        /// Raised when the corresponding property is changed.
        /// </summary>
        private void OnSelectedCompanyItemChanged()
        {
            // A null selection keeps the last C_CompanyID unchanged.
            if (SelectedCompanyItem != null)
            {
                C_CompanyID = SelectedCompanyItem.Child.C_CompanyID;
            }
        }

        private void OnSelectedObjectDefaultCraftTypeChanged()
        {
            S_CraftTypeID = SelectedObjectDefaultCraftType?.CraftType.S_CraftTypeID;
        }

        /// <summary>
        /// Raised when the corresponding property is changed.
        /// </summary>
        private void OnTY_COM_FederalStateIDChanged()
        {
            RefreshSpecialHolidays();
        }

        /// <summary>
        /// Synchronizes SpecialHolidays with the holidays of the effective federal state instead of
        /// rebuilding the list.
        /// </summary>
        private void RefreshSpecialHolidays()
        {
            // The state from Parent.Parent.Child is the fallback and is used only while the
            // object's own TY_COM_FederalStateID is null.
            short fedState = Parent.Parent.Child.TY_COM_FederalStateID;

            // These are the holiday records stored for this object, or an empty list when it has
            // none; each new item is paired with its matching record or with null.
            var holidaysForObject = Parent.Parent.Parent.DataService.DataRepository.C_Objects_SpecialHolidays.TryGetValue(Child.C_ObjectID, out var result) ? result : new List<C_Objects_SpecialHolidays>();

            if (TY_COM_FederalStateID != null)
            {
                fedState = TY_COM_FederalStateID!.Value;
            }

            var specialHolidaysForFedState = Parent.Parent.Parent.DataService.DataRepository.TY_COM_SpecialHolidays.Values.Where(x => x.TY_COM_FederalStateID == fedState).ToList();

            // ToArray copies the list so items can be removed while iterating; an item is removed
            // when its holiday is not in the effective state's set.
            foreach (SpecialHolidayItem existingHoliday in SpecialHolidays.ToArray())
            {
                if (specialHolidaysForFedState.FirstOrDefault(x => x.TY_COM_SpecialHolidayID == existingHoliday.Holiday.TY_COM_SpecialHolidayID) == null)
                {
                    SpecialHolidays.Remove(existingHoliday);
                }
            }

            // Only holidays not yet listed are added, so an item kept across a state change keeps
            // its edits: switching from a state with holidays 1 and 2 to one with 2 and 3 removes
            // 1, keeps 2 and adds 3.
            foreach (var holiday in specialHolidaysForFedState)
            {
                if (SpecialHolidays.FirstOrDefault(x => x.Holiday.TY_COM_SpecialHolidayID == holiday.TY_COM_SpecialHolidayID) == null)
                {
                    var holidayForObject = holidaysForObject.FirstOrDefault(x => x.TY_COM_SpecialHolidayID == holiday.TY_COM_SpecialHolidayID);
                    SpecialHolidays.Add(new SpecialHolidayItem(this, holiday, holidayForObject));
                }
            }
        }

        #endregion Private Methods

        #region Private Fields

        private ObjectRelationShipManagementViewVM _centralUserRelationShipManagementViewVM;
        private ObjectRelationShipManagementViewVM _devisionManagerRelationShipManagementViewVM;
        private ObjectRelationShipManagementViewVM _readOnlyUserRelationShipManagementViewVM;

        private int _costUnit;
        /// <summary>
        /// This field is initialized here so InitTree can add the placeholder during construction,
        /// before InitializeExpanded assigns the real list.
        /// </summary>
        private ObservableCollection<WorkZoneItem> _workZones = new ObservableCollection<WorkZoneItem>();
        private DelegateCommand _clearWorkUnitCommand;
        private bool _isDefaultActualBilling;
        private string _name;
        private CompanyItem _selectedCompanyItem;
        private CraftTypeItem _selectedObjectDefaultCraftTypeItem;
        private TY_COM_WorkUnits _selectedWorkUnit;
        private bool _summarizeWorkZonesForReport;
        private short? _TY_COM_FederalStateID;
        private double? _workingHoursPerUnit;
        #endregion Private Fields
    }
}
