/*
 * Builds a two-level tree of federal states and their companies from the data repository,
 * optionally limited to a given list of company IDs, and lets the user search, pick, step through
 * or clear the selected company. The constructor stores its services and calls Initialize, which
 * creates the commands and collections and then builds the tree, because the tree build clears
 * those collections. The search text drives a filter on the default collection view of
 * FederalStates and shows or hides the popup. A change of selection hides the popup, raises
 * CompanyChanged with the company and its parent state, and refreshes the enabled state of the
 * three navigation commands.
 */
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    /// View model behind the company picker; each FederalStateItem is created with a reference back
    /// to this instance as its IFederalStateParent.
    /// </summary>
    public class CompanySelectorVM : BindableBase, IFederalStateParent
    {
        private string _searchText;
        private CompanyItem _selectedCompany;
        private bool _showPopup;

        /// <summary>
        /// A null filteredCompanies means every company whose federal state exists in the
        /// repository is offered; a non-null list, even an empty one, limits the tree to those IDs.
        /// </summary>
        public CompanySelectorVM(IDataService dataService, INavigationStatusService statusService, IList<int> filteredCompanies)
        {
            DataService = dataService;
            StatusService = statusService;
            FilteredCompanies = filteredCompanies;
            Initialize();
        }


        /// <summary>
        /// Order follows FederalStates, which InitializeTree fills sorted by federal state ID, and
        /// then each state's own Companies.
        /// </summary>
        public IEnumerable<CompanyItem> AllCompanies => FederalStates.SelectMany(x => x.Companies);

        public Dictionary<int, C_Companies> AssignedCompanies { get; set; }

        public Dictionary<short, TY_COM_FederalStates> AssignedFederalStates { get; set; }

        public IDataService DataService { get; set; }

        public ObservableCollection<FederalStateItem> FederalStates { get; set; }

        public IList<int> FilteredCompanies { get; set; }

        public bool FilterForUser { get; set; }

        /// <summary>
        /// IndexOf returns -1 for an ID not in SortedCompanies, so with one or more entries this is
        /// then true and NextCompany steps to index 0.
        /// </summary>
        public bool HasNextCompany
        {
            get
            {
                if (SelectedCompany != null)
                {
                    var currentID = SelectedCompany.Child.C_CompanyID;
                    var currentIndex = SortedCompanies.IndexOf(currentID);
                    return currentIndex < SortedCompanies.Count - 1;
                }

                return false;
            }
        }

        /// <summary>
        /// Same lookup as HasNextCompany; an ID not in SortedCompanies gives -1, so this is false.
        /// </summary>
        public bool HasPreviousCompany
        {
            get
            {
                if (SelectedCompany != null)
                {
                    var currentID = SelectedCompany.Child.C_CompanyID;
                    var currentIndex = SortedCompanies.IndexOf(currentID);
                    return currentIndex > 0;
                }

                return false;
            }
        }

        public bool IsInitialized { get; set; }
        public DelegateCommand NextCompanyCommand { get; private set; }
        public DelegateCommand PreviousCompanyCommand { get; private set; }

        /// <summary>
        /// The filter and popup are updated before PropertyChanged is raised, so listeners see the
        /// new filter in place.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnSearchTextChanged();
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Every assignment, including null or the same item, runs OnSelectedCompanyChanged and so
        /// raises CompanyChanged.
        /// </summary>
        public CompanyItem SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                _selectedCompany = value;
                OnSelectedCompanyChanged();
                RaisePropertyChanged(nameof(SelectedCompany));
            }
        }

        public ISettingsService Settings { get; set; }

        public bool ShowPopup
        {
            get => _showPopup;
            set
            {
                _showPopup = value;
                RaisePropertyChanged(nameof(ShowPopup));
            }
        }

        public DelegateCommand SingleSelectOrCloseCommand { get; set; }

        public List<int> SortedCompanies { get; set; }

        public INavigationStatusService StatusService { get; set; }
        public event CompanyChangedEventArgs CompanyChanged;

        public delegate void CompanyChangedEventArgs(CompanyItem company, FederalStateItem federalState);

        private bool CanNextCompany()
        {
            return HasNextCompany;
        }

        private bool CanPreviousCompany()
        {
            return HasPreviousCompany;
        }

        /// <summary>
        /// Settings is resolved through the service locator rather than passed to the constructor.
        /// IsInitialized is set before InitializeTree runs.
        /// </summary>
        private void Initialize()
        {
            Settings = ServiceLocator.Current.GetInstance<ISettingsService>();

            SingleSelectOrCloseCommand = new DelegateCommand(SingleSelectOrClose);
            FederalStates = new ObservableCollection<FederalStateItem>();
            SortedCompanies = new List<int>();

            NextCompanyCommand = new DelegateCommand(NextCompany, CanNextCompany);
            PreviousCompanyCommand = new DelegateCommand(PreviousCompany, CanPreviousCompany);
            ClearCompanyCommand = new DelegateCommand(ClearCompany, CanClearCompany);

            IsInitialized = true;

            InitializeTree();
        }

        private bool CanClearCompany()
        {
            return SelectedCompany != null;
        }

        public DelegateCommand ClearCompanyCommand { get; set; }

        /// <summary>
        /// The item is unselected first, then SelectedCompany is set to null, which raises
        /// CompanyChanged with a null company and a null state.
        /// </summary>
        private void ClearCompany()
        {
            if (SelectedCompany != null)
            {
                SelectedCompany.IsSelected = false;
            }

            SelectedCompany = null;
        }

        /// <summary>
        /// Both branches fill AssignedCompanies and AssignedFederalStates; the tree is then rebuilt
        /// from AssignedFederalStates alone.
        /// </summary>
        private void InitializeTree()
        {
            // Without a filter, a state is kept only if some company points at it. For example,
            // companies in states 3 and 5 keep only those two states, and companies pointing at a
            // state missing from the repository are dropped.
            if (FilteredCompanies == null)
            {
                var fedStatesWithCompanies = DataService.DataRepository.C_Companies.Values
                                                        .Select(x => x.TY_COM_FederalStateID).Distinct().ToList();
                AssignedFederalStates = DataService.DataRepository.TY_COM_FederalStates.Values
                                                   .Where(x => fedStatesWithCompanies.Contains(x.TY_COM_FederalStateID))
                                                   .ToDictionary(x => x.TY_COM_FederalStateID, x => x);

                AssignedCompanies = DataService.DataRepository.C_Companies.Values
                                               .Where(x => AssignedFederalStates.ContainsKey(x.TY_COM_FederalStateID))
                                               .ToDictionary(x => x.C_CompanyID, x => x);
                
            }
            else
            {
                // IDs missing from the repository are skipped. Repeated IDs such as [7, 7, 9]
                // return the same repository entry, which Distinct removes before ToDictionary,
                // since ToDictionary throws on a repeated key.
                AssignedCompanies = FilteredCompanies.Where(x => DataService.DataRepository.C_Companies.ContainsKey(x))
                                                     .Select(x => DataService.DataRepository.C_Companies[x])
                                                     .Distinct().ToDictionary(x => x.C_CompanyID, x => x);

                var assignedFederalStates = AssignedCompanies.Values.Select(x => x.TY_COM_FederalStateID).ToHashSet();
                AssignedFederalStates = DataService.DataRepository.TY_COM_FederalStates.Values
                                                   .Where(x => assignedFederalStates.Contains(x.TY_COM_FederalStateID))
                                                   .Distinct()
                                                   .ToDictionary(x => x.TY_COM_FederalStateID, x => x);
            }

            // Both lists are cleared before refilling, so calling this again does not duplicate
            // entries; SortedCompanies is left empty here.
            FederalStates.Clear();
            SortedCompanies.Clear();

            foreach (var federalState in AssignedFederalStates.Values.OrderBy(x => x.TY_COM_FederalStateID).ToList())
            {
                FederalStates.Add(new FederalStateItem(this, federalState));
            }
        }

        /// <summary>
        /// With nothing selected, the first company in AllCompanies is chosen. Selection is made by
        /// setting IsSelected on the item rather than assigning SelectedCompany here.
        /// </summary>
        public void NextCompany()
        {
            if (SelectedCompany != null)
            {
                if (HasNextCompany)
                {
                    var currentID = SelectedCompany.Child.C_CompanyID;
                    var currentIndex = SortedCompanies.IndexOf(currentID);
                    var nextCompanyID = SortedCompanies[currentIndex + 1];
                    // A matching item is looked for among the tree's companies; if the ID in
                    // SortedCompanies has no item, nothing changes.
                    var nextCompany = AllCompanies.FirstOrDefault(x => x.Child.C_CompanyID == nextCompanyID);

                    if (nextCompany != null)
                        nextCompany.IsSelected = true;
                }
            }
            else
            {
                var firstCompany = AllCompanies.FirstOrDefault();

                if (firstCompany != null)
                {
                    firstCompany.IsSelected = true;
                }
            }
        }

        private void OnSearchTextChanged()
        {
            try
            {
                // A blank or whitespace-only text removes the view filter and hides the popup.
                if (String.IsNullOrWhiteSpace(SearchText))
                {
                    CollectionViewSource.GetDefaultView(FederalStates).Filter = null;
                    ShowPopup = false;
                }
                else
                {
                    // Matching is a lowercase substring test on DisplayName, so "Ber " becomes
                    // "ber" and matches any name containing it.
                    var searchText = SearchText.ToLower().Trim();

                    CollectionViewSource.GetDefaultView(FederalStates).Filter = item =>
                    {
                        var fedState = item as FederalStateItem;

                        var isVisible = (item as FederalStateItem).Companies.Any(x => x.DisplayName.ToLower().Contains(searchText));

                        // The filter also expands a state when it has a match and collapses it
                        // when it has none, as a side effect of the view evaluating the filter.
                        fedState.IsExpanded = isVisible;

                        return isVisible;
                    };

                    ShowPopup = true;
                }

                foreach (var item in FederalStates)
                {
                    // Each state gets the raw SearchText, untrimmed and possibly null, to mark its
                    // own companies.
                    item.ApplySearch(SearchText);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Commands are refreshed after the event, so their enabled state matches the new
        /// selection.
        /// </summary>
        protected virtual void OnSelectedCompanyChanged()
        {
            ShowPopup = false;
            CompanyChanged?.Invoke(SelectedCompany, SelectedCompany?.Parent);

            NextCompanyCommand.RaiseCanExecuteChanged();
            PreviousCompanyCommand.RaiseCanExecuteChanged();
            ClearCompanyCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Mirrors NextCompany. With nothing selected, it also picks the first company in
        /// AllCompanies rather than the last.
        /// </summary>
        public void PreviousCompany()
        {
            if (SelectedCompany != null)
            {
                if (HasPreviousCompany)
                {
                    var currentID = SelectedCompany.Child.C_CompanyID;
                    var currentIndex = SortedCompanies.IndexOf(currentID);
                    var previousCompanyID = SortedCompanies[currentIndex - 1];
                    var previousCompany = AllCompanies.FirstOrDefault(x => x.Child.C_CompanyID == previousCompanyID);

                    if (previousCompany != null)
                        previousCompany.IsSelected = true;
                }
            }
            else
            {
                var firstCompany = AllCompanies.FirstOrDefault();

                if (firstCompany != null)
                {
                    firstCompany.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Counts companies marked IsFiltered across all states. Exactly one match is selected;
        /// otherwise SearchText is set to null, which clears the filter and hides the popup through
        /// OnSearchTextChanged.
        /// </summary>
        private void SingleSelectOrClose()
        {
            var visibleItems = FederalStates.SelectMany(x => x.Companies).Where(x => x.IsFiltered).ToList();

            if (visibleItems.Count == 1)
            {
                visibleItems[0].IsSelected = true;
            }
            else
            {
                SearchText = null;
            }
        }
    }
}
