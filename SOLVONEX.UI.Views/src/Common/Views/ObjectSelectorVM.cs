/*
 * Builds a searchable tree of federal states, companies and objects and tracks which object is
 * picked. The tree comes from the user's assigned objects narrowed by the nested
 * DevisionManagerSelectorVM, or from every repository company when the lookups carry no
 * assigned-object list. Each rebuild replaces the Assigned dictionaries and hands this instance to
 * every FederalStateItem as its IFederalStateParent. Navigation and single-match selection mark an
 * item through IsSelected, while the SelectedObject setter raises ObjectChanged with the item's
 * company and state. Search text filters the state view and is passed on to each state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Common.Views;

public class ObjectSelectorVM : BindableBase, IFederalStateParent
{
    private string _searchText;
    private ObjectItem _selectedObject;
    private bool _showPopup;

    /// <summary>
    /// schedulingLookups may be null, which leaves UserAssignedObjects null and yields the
    /// unrestricted tree; dataService must not be null, since Initialize reads its DataRepository
    /// at once.
    /// </summary>
    public ObjectSelectorVM(IDataService dataService, INavigationStatusService statusService, ISchedulingLookupsDataResult schedulingLookups)
    {
        DataService = dataService;
        StatusService = statusService;
        SchedulingLookups = schedulingLookups;
        UserAssignedObjects = schedulingLookups?.UserAssignedObjects;

        Initialize();
    }

    /// <summary>
    /// Flattens the tree in display order and is rebuilt on each access, so it follows the current
    /// FederalStates.
    /// </summary>
    public IEnumerable<ObjectItem> AllObjects => FederalStates.SelectMany(x => x.Companies).SelectMany(x => x.Objects);

    public Dictionary<int, C_Companies> AssignedCompanies { get; set; }

    public Dictionary<short, TY_COM_FederalStates> AssignedFederalStates { get; set; }

    public Dictionary<int, C_Objects> AssignedObjects { get; set; }

    public IDataService DataService { get; set; }

    public DevisionManagerSelectorVM DevisionManagerSelectorVM { get; set; }

    public ObservableCollection<FederalStateItem> FederalStates { get; set; }

    /// <summary>
    /// With SortedObjects [10, 20] and 10 selected, index 0 &lt; 1 gives true; a selected ID
    /// missing from the list gives -1, still true for a non-empty list, while an empty list gives
    /// -1 &lt; -1, false.
    /// </summary>
    public bool HasNextObject
    {
        get
        {
            if (SelectedObject is not null)
            {
                var objectID = SelectedObject.Child.C_ObjectID;

                return SortedObjects.IndexOf(objectID) < (SortedObjects.Count - 1);
            }

            return false;
        }
    }

    /// <summary>
    /// A missing ID (-1) or the first entry gives false.
    /// </summary>
    public bool HasPreviousObject
    {
        get
        {
            if (SelectedObject is not null)
            {
                var objectID = SelectedObject.Child.C_ObjectID;

                return SortedObjects.IndexOf(objectID) > 0;
            }

            return false;
        }
    }

    public bool IsInitialized { get; set; }

    public DelegateCommand NextObjectCommand { get; private set; }

    public DelegateCommand PreviousObjectCommand { get; private set; }

    public ISchedulingLookupsDataResult SchedulingLookups { get; }

    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value;

            OnSearchTextChanged();
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The field is written before OnSelectedObjectChanged runs so it sees the new value; the
    /// division manager handler writes _selectedObject directly to clear it without raising
    /// ObjectChanged.
    /// </summary>
    public ObjectItem SelectedObject
    {
        get => _selectedObject;
        set
        {
            _selectedObject = value;

            OnSelectedObjectChanged();

            RaisePropertyChanged();
        }
    }

    public ISettingsService Settings { get; set; }

    public bool ShowPopup
    {
        get => _showPopup;
        set
        {
            _showPopup = value;
            RaisePropertyChanged();
        }
    }

    public DelegateCommand SingleSelectOrCloseCommand { get; set; }

    /// <summary>
    /// Object IDs in navigation order; next and previous step by position here, not by tree order,
    /// and InitializeTree empties it on every rebuild.
    /// </summary>
    public List<int> SortedObjects { get; set; }

    public INavigationStatusService StatusService { get; set; }

    public IList<IAssignedObject> UserAssignedObjects { get; set; }

    /// <summary>
    /// Drops the old selection without events, then NextObject, with nothing selected, marks the
    /// first object of the rebuilt tree.
    /// </summary>
    private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
    {
        if (IsInitialized)
        {
            InitializeTree(GetFilteredObjects());
            _selectedObject = null;
            NextObject();
        }
    }

    private bool CanNextObject()
    {
        return HasNextObject;
    }

    private bool CanPreviousObject()
    {
        return HasPreviousObject;
    }

    /// <summary>
    /// Returns null when UserAssignedObjects is null, which InitializeTree treats as no
    /// restriction; an empty list instead produces an empty tree.
    /// </summary>
    public IList<IAssignedObject> GetFilteredObjects()
    {
        var filteredObjects = DevisionManagerSelectorVM.GetFilteredObjects();

        var assignedObjects = UserAssignedObjects;

        return assignedObjects?.Where(x => filteredObjects.Contains(x.C_ObjectID))
            .ToList();
    }

    /// <summary>
    /// Collections and commands exist before the nested selector is created and subscribed, and
    /// IsInitialized is set before the first build so later division manager changes rebuild the
    /// tree.
    /// </summary>
    private void Initialize()
    {
        Settings = ServiceLocator.Current.GetInstance<ISettingsService>();

        SingleSelectOrCloseCommand = new DelegateCommand(SingleSelectOrClose);

        FederalStates = new ObservableCollection<FederalStateItem>();
        SortedObjects = [];
        NextObjectCommand = new DelegateCommand(NextObject, CanNextObject);
        PreviousObjectCommand = new DelegateCommand(PreviousObject, CanPreviousObject);

        DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);

        DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;

        IsInitialized = true;

        InitializeTree(GetFilteredObjects());
    }

    private void InitializeTree(IList<IAssignedObject> filteredObjects)
    {
        // Without an assignment list: every state some company refers to, every company in those
        // states, every object of those companies.
        if (filteredObjects is null)
        {
            var fedStatesWithCompanies = new List<short>(DataService.DataRepository.C_Companies.Values.Select(x => x.TY_COM_FederalStateID)
                .Distinct());

            AssignedFederalStates = DataService.DataRepository.TY_COM_FederalStates.Values
                .Where(x => fedStatesWithCompanies.Contains(x.TY_COM_FederalStateID))
                .ToDictionary(x => x.TY_COM_FederalStateID);

            AssignedCompanies = DataService.DataRepository.C_Companies.Values.Where(x => AssignedFederalStates.ContainsKey(x.TY_COM_FederalStateID))
                .ToDictionary(x => x.C_CompanyID);

            AssignedObjects = DataService.DataRepository.C_Objects.Values.Where(x => AssignedCompanies.ContainsKey(x.C_CompanyID))
                .ToDictionary(x => x.C_ObjectID);
        }
        else
        {
            short relationTypeID;

            // Access type 5 is matched on relation type 3, all others on relation type 1;
            // assignments of any other relation type are dropped.
            if (StatusService.CurrentUser.TY_U_UserAccessTypeID == 5)
            {
                relationTypeID = 3;
            }
            else
            {
                relationTypeID = 1;
            }

            // Assignments naming objects absent from the repository are skipped; Distinct
            // collapses repeated lookups of one object, as ToDictionary throws on a duplicate key.
            AssignedObjects = filteredObjects
                .Where(x => x.TY_U_ObjectRelationTypeID == relationTypeID && DataService.DataRepository.C_Objects.ContainsKey(x.C_ObjectID))
                .Select(x => DataService.DataRepository.C_Objects[x.C_ObjectID])
                .Distinct()
                .ToDictionary(x => x.C_ObjectID);

            // Companies and states are derived upward from the chosen objects, so a company
            // appears only if it owns at least one assigned object.
            var assignedCompanyIDs = new HashSet<int>(AssignedObjects.Values.Select(x => x.C_CompanyID));

            AssignedCompanies = assignedCompanyIDs.Where(x => DataService.DataRepository.C_Companies.ContainsKey(x))
                .Select(x => DataService.DataRepository.C_Companies[x])
                .Distinct()
                .ToDictionary(x => x.C_CompanyID);

            var assignedFederalStates = new HashSet<short>(AssignedCompanies.Values.Select(x => x.TY_COM_FederalStateID));

            AssignedFederalStates = DataService.DataRepository.TY_COM_FederalStates.Values.Where(x => assignedFederalStates.Contains(x.TY_COM_FederalStateID))
                .Distinct()
                .ToDictionary(x => x.TY_COM_FederalStateID);
        }

        // The new state items are created after the dictionaries were replaced, so they are handed
        // the current set.
        FederalStates.Clear();
        SortedObjects.Clear();

        foreach (var s in AssignedFederalStates.Values.OrderBy(x => x.TY_COM_FederalStateID).ToList())
        {
            FederalStates.Add(new FederalStateItem(this, s));
        }
    }

    /// <summary>
    /// Example: SortedObjects [10, 20, 30] with 20 selected gives index 2 and marks object 30, if
    /// it exists in the tree. With nothing selected the first tree object is marked and
    /// SortedObjects is ignored.
    /// </summary>
    public void NextObject()
    {
        if (SelectedObject is not null)
        {
            if (HasNextObject)
            {
                var indexOf = SortedObjects.IndexOf(SelectedObject.Child.C_ObjectID) + 1;

                var nextObjectID = SortedObjects[indexOf];

                var nextObject = AllObjects.FirstOrDefault(x => x.Child.C_ObjectID == nextObjectID);

                if (nextObject is not null)
                {
                    nextObject.IsSelected = true;
                }
            }
        }
        else
        {
            var first = AllObjects.FirstOrDefault();

            if (first is not null)
            {
                first.IsSelected = true;
            }
        }
    }

    /// <summary>
    /// Blank text removes the filter and closes the popup; otherwise text such as " Nord " becomes
    /// "nord" and is matched case-insensitively against company and object names.
    /// </summary>
    private void OnSearchTextChanged()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(FederalStates).Filter = null;
                ShowPopup = false;
            }
            else
            {
                var searchText = SearchText.ToLower().Trim();

                // The predicate also sets IsExpanded, so states expand or collapse as the view
                // evaluates them.
                CollectionViewSource.GetDefaultView(FederalStates).Filter = item =>
                {
                    var fs = item as FederalStateItem;

                    var toExpand = fs.Companies.Any(x => x.DisplayName.ToLower().Contains(searchText)) ||
                        fs.Companies.SelectMany(x => x.Objects).Any(x => x.DisplayName.ToLower().Contains(searchText));

                    fs.IsExpanded = toExpand;

                    return toExpand;
                };

                ShowPopup = true;
            }

            // ApplySearch receives the untrimmed, original-case text, blank text included.
            foreach (var fs in FederalStates)
            {
                fs.ApplySearch(SearchText);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Without an ObjectChanged subscriber or with a null selection nothing happens: the popup
    /// stays open and the commands are not re-queried. Otherwise it reports the object, its company
    /// and that company's state.
    /// </summary>
    protected virtual void OnSelectedObjectChanged()
    {
        if (ObjectChanged is not null)
        {
            if (SelectedObject is not null)
            {
                ShowPopup = false;

                ObjectChanged(SelectedObject, SelectedObject.Parent, SelectedObject.Parent.Parent);
                NextObjectCommand.RaiseCanExecuteChanged();
                PreviousObjectCommand.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// With nothing selected this also marks the first object, not the last.
    /// </summary>
    public void PreviousObject()
    {
        if (SelectedObject is not null)
        {
            if (HasPreviousObject)
            {
                var indexOf = SortedObjects.IndexOf(SelectedObject.Child.C_ObjectID) - 1;

                var previousObjectID = SortedObjects[indexOf];

                var previousObject = AllObjects.FirstOrDefault(x => x.Child.C_ObjectID == previousObjectID);

                if (previousObject is not null)
                {
                    previousObject.IsSelected = true;
                }
            }
        }
        else
        {
            var first = AllObjects.FirstOrDefault();

            if (first is not null)
            {
                first.IsSelected = true;
            }
        }
    }

    /// <summary>
    /// Exactly one object flagged IsFiltered gets selected; zero or several clear SearchText, which
    /// through its setter removes the filter and closes the popup.
    /// </summary>
    private void SingleSelectOrClose()
    {
        var matches = FederalStates.SelectMany(x => x.Companies).SelectMany(x => x.Objects).Where(x => x.IsFiltered)
            .ToList();

        if (matches.Count == 1)
        {
            matches[0].IsSelected = true;
        }
        else
        {
            SearchText = null;
        }
    }

    public delegate void ObjectChangedEventArgs(ObjectItem cObject, CompanyItem company, FederalStateItem federalState);

    public event ObjectChangedEventArgs ObjectChanged;
}
