/*
 * Wraps one company record as a tree node below a federal-state node. It keeps editable copies of
 * the name, number, client number and internal flag apart from the entity until they are accepted.
 * The real object nodes are built only on first expansion, from the grandparent's
 * objects-by-company lookup. First selection creates the two validators and loads the edit fields,
 * and AcceptChanges and RejectChanges do nothing until that has happened. Each setter asks the
 * grandparent to refresh its commands, and ApplySearch filters the object nodes.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    public class CompanyItem
        : CompanyItemViewModel<FederalStateItem, C_Companies>,
            IModifiableCompanyItem
    {
        private int? _clientNumber;

        private string? _companyName;

        private int _companyNumber;

        private ValidationState<CompanyItem>? _companyNameValidator;

        private ValidationState<CompanyItem>? _companyNumberValidator;

        private bool _isInternal;

        private ObservableCollection<ObjectItem> _objects = [];

        public CompanyItem(FederalStateItem parent, C_Companies child)
            : base(CompanyItemTypes.Company, parent, child)
        {
            InitTree();
        }

        public int? ClientNumber
        {
            get => _clientNumber;
            set
            {
                _clientNumber = value;
                EscalateChanges();
                RaisePropertyChanged();
            }
        }

        public string? CompanyName
        {
            get => _companyName;
            set
            {
                _companyName = value;
                // The validator is null until the node is first selected, so no check runs before
                // then.
                CompanyNameValidator?.Validate();
                EscalateChanges();
                RaisePropertyChanged();
            }
        }

        public ValidationState<CompanyItem>? CompanyNameValidator
        {
            get => _companyNameValidator;
            private set => SetProperty(ref _companyNameValidator, value);
        }

        public int CompanyNumber
        {
            get => _companyNumber;
            set
            {
                _companyNumber = value;
                CompanyNumberValidator?.Validate();
                EscalateChanges();
                RaisePropertyChanged();
            }
        }

        public ValidationState<CompanyItem>? CompanyNumberValidator
        {
            get => _companyNumberValidator;
            private set => SetProperty(ref _companyNumberValidator, value);
        }

        public string Created =>
            TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);

        /// <summary>
        /// Built from the stored entity, not the edit fields, so it changes only after
        /// AcceptChanges copies the edits; for number 12, name Nord and 3 objects it reads "12 -
        /// Nord (3)".
        /// </summary>
        public override string DisplayName => $"{Child.CompanyNumber} - {Child.CompanyName} ({ObjectCount})";

        public bool IsInternal
        {
            get => _isInternal;
            set
            {
                _isInternal = value;
                EscalateChanges();
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ObjectItem> Objects
        {
            get => _objects;
            private set => SetProperty(ref _objects, value);
        }

        public int ObjectCount { get; set; }

        /// <summary>
        /// The parent's text includes its company count, e.g. "BY (4) - 12 - Nord (3)".
        /// </summary>
        public string SelectionDisplayName => Parent.DisplayName + " - " + DisplayName;

        public string Updated => TokenHelper.GetTokenString(
                Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated);

        /// <summary>
        /// A placeholder child lets the node show as expandable without loading its objects;
        /// InitializeExpanded later swaps in a new collection, which drops the placeholder.
        /// </summary>
        private void InitTree()
        {
            RefreshObjectCount();
            if (ObjectCount > 0)
                Objects.Add(new ObjectItem(this, new C_Objects { CostUnit = 0, Name = "Wird geladen..." }));
        }

        /// <summary>
        /// Scans every object in the repository for this company's ID, so the cost grows with the
        /// total number of objects; DisplayName is raised again because the count appears in it.
        /// </summary>
        public void RefreshObjectCount()
        {
            ObjectCount = Parent.Parent.DataService.DataRepository.C_Objects.Values
                .Count(x => x.C_CompanyID == Child.C_CompanyID);
            RaisePropertyChanged(nameof(DisplayName));
        }

        public bool AcceptChanges()
        {
            // Before first selection the validators and edit fields are unset, so nothing is
            // written.
            if (!IsSelectedInitialized)
                return false;

            // A null validator does not block saving, because null never equals Invalid.
            if ((CompanyNameValidator?.State != ValidationState<CompanyItem>.Invalid
                && CompanyNumberValidator?.State != ValidationState<CompanyItem>.Invalid))
            {
                // Entity Framework copies each property of this item whose name matches an entity
                // property onto the tracked entity; the update time and current user are stamped
                // afterwards.
                Parent.Parent.DataService.DataRepository.Context.Entry(Child).CurrentValues.SetValues(this);
                Child.H_LastUpdate = DateTime.Now;
                Child.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;
                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(Updated));
                return true;
            }
            return false;
        }

        public void EscalateChanges()
        {
            // Before the node has been selected nothing is shown as editable, so the command
            // refresh is skipped to avoid extra work during setup.
            if (IsSelectedInitialized)
                Parent.Parent.RefreshCommands();
        }

        public bool HasChanges()
        {
            return CompanyName != Child.CompanyName
                || CompanyNumber != Child.CompanyNumber
                || ClientNumber != Child.ClientNumber
                || IsInternal != Child.IsInternal;
        }

        public void RejectChanges()
        {
            // Each assignment below goes through its setter, so the validators rerun and the
            // commands refresh.
            if (!IsSelectedInitialized)
                return;
            CompanyName = Child.CompanyName;
            CompanyNumber = Child.CompanyNumber;
            ClientNumber = Child.ClientNumber;
            IsInternal = Child.IsInternal;
        }

        public void ApplySearch(SearchResult searchResult)
        {
            // An empty search removes the filter and collapses the node.
            if (searchResult.NoSearchText)
            {
                CollectionViewSource.GetDefaultView(Objects).Filter = null;
                IsExpanded = false;
                return;
            }

            // The filter collapses each object it visits and keeps only objects whose ID is in the
            // result's object set.
            CollectionViewSource.GetDefaultView(Objects).Filter = (item) =>
            {
                ObjectItem objectItem = (ObjectItem)item;
                objectItem.IsExpanded = false;
                return searchResult.MatchingObjects.Contains(objectItem.Child.C_ObjectID);
            };
        }

        protected override void InitializeExpanded()
        {
            // Objects are ordered by cost unit, then by name; a company missing from the lookup
            // gets an empty collection.
            ObservableCollection<ObjectItem> objects = [];
            if (Parent.Parent.ObjectsByCompany.TryGetValue(Child.C_CompanyID, out List<C_Objects>? objectItems))
            {
                foreach (C_Objects objectItem in objectItems.OrderBy(x => x.CostUnit).ThenBy(x => x.Name))
                    objects.Add(new(this, objectItem));
            }
            objects.CollectionChanged += (_, _) => { Refresh(); };
            Objects = objects;
        }

        protected override void InitializeSelected()
        {
            // Null, empty or whitespace-only names are invalid and get a message for display; a
            // valid name clears the message.
            CompanyNameValidator = new(this, (validate) =>
            {
                if (string.IsNullOrWhiteSpace(validate.Target.CompanyName))
                {
                    validate.State = ValidationState<CompanyItem>.Invalid;
                    validate.Message = "Sie müssen einen Betriebsnamen eintragen";
                }
                else
                {
                    validate.State = ValidationState<CompanyItem>.Valid;
                    validate.Message = null;
                }
            });
            // Zero or negative numbers are invalid; for example 0 fails and 1 passes.
            CompanyNumberValidator = new(this, (validate) =>
            {
                if (CompanyNumber <= 0)
                {
                    validate.State = ValidationState<CompanyItem>.Invalid;
                    validate.Message = "Sie müssen eine gültige Betriebsnummer eintragen";
                }
                else
                {
                    validate.State = ValidationState<CompanyItem>.Valid;
                    validate.Message = null;
                }
            });
            // The base sets IsSelectedInitialized before this call, so the guard in RejectChanges
            // passes. The validators already exist here, so each loaded value is validated.
            RejectChanges();
        }
    }
}
