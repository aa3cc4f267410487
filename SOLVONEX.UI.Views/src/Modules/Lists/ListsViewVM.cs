/*
 * Singleton view model for a lists module that hosts a set of list pages in a named region. The
 * constructor copies the user's access data from the status service and builds the page entries;
 * each entry pairs a display name, a view name and a page view model that gets this instance as
 * its parent. On each visit it waits for the data service, loads the scheduling lookups, creates
 * the shared selector once and selects the first entry. Selecting an entry navigates the region to
 * that view and calls OnSelected on its view model. Search text filters the entry list, and
 * NavigateToObject stores a target in settings before requesting the scheduling menu.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Items;
using SOLVONEX.UI.Views.Modules.Lists.Views;
using SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApply;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Lists
{
    /// <summary>
    /// With singleton reuse, the entries and their page view models are built once in the
    /// constructor and kept across navigations.
    /// </summary>
    [RegisterDependency(null, DependencyReuse.Singleton)]
    public class ListsViewVM : NavigationAwareViewModel
    {
        private string _searchText;
        private ListTypeItem _selectedListTypeItem;
        /// <summary>
        /// Used both as the navigation target for the pages and as the region removed when this
        /// view is left.
        /// </summary>
        public const string LIST_VIEW_REGION_NAME = "ListDisplayRegion";

        public ListsViewVM(ISettingsService settings,
            IDataService dataService,
            INavigationStatusService statusService,
            ILogger logger,
            IEventAggregator aggregator,
            IRegionManager regionManager) : base(logger, aggregator)
        {
            Settings = settings;
            DataService = dataService;
            StatusService = statusService;
            RegionManager = regionManager;
            // Initialize reads StatusService and DataService, so it must run after they are
            // assigned.
            Initialize();
        }

        public U_Users CurrentUser { get; private set; }

        public IDataService DataService { get; }

        public DevisionManagerSelectorVM DevisionManagerSelectorVM { get; private set; }

        /// <summary>
        /// Copied once from the status service in Initialize and not refreshed after that.
        /// </summary>
        public bool HasUserWriteAccess { get; set; }

        public bool IsAdmin { get; private set; }

        public bool IsInitialized { get; private set; }

        public ObservableCollection<ListTypeItem> ListTypeItems { get; private set; }

        public MonthSelectorVM MonthSelectorVM { get; private set; }

        public IRegionManager RegionManager { get; }

        public ISchedulingLookupsDataResult SchedulingLookups { get; private set; }

        /// <summary>
        /// The setter applies the filter before raising the change, so the entry list is already
        /// filtered when bound controls react.
        /// </summary>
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

        public ListTypeItem SelectedListTypeItem
        {
            get => _selectedListTypeItem;
            set
            {
                // The old entry's flag is cleared before the switch, so at most one page view
                // model set by this setter is marked selected.
                if (_selectedListTypeItem != null)
                    _selectedListTypeItem.ViewModel.IsSelected = false;

                _selectedListTypeItem = value;

                if (_selectedListTypeItem != null)
                    _selectedListTypeItem.ViewModel.IsSelected = true;

                // Runs after the new entry is marked selected, so the page view model already sees
                // itself as selected when OnSelected is called.
                OnSelectedListTypeItemChanged();
                RaisePropertyChanged();
            }
        }

        public ISettingsService Settings { get; }

        public INavigationStatusService StatusService { get; }

        public UserAccessLevel UserAccessLevel { get; private set; }

        /// <summary>
        /// The selector is only created in the OnNavigatedTo callback, so calling this before that
        /// callback has run throws a NullReferenceException.
        /// </summary>
        public HashSet<int> GetFilteredObjects()
        {
            return DevisionManagerSelectorVM.GetFilteredObjects();
        }

        private void Initialize()
        {
            CurrentUser = StatusService.CurrentUser;
            // The raw type ID is cast to the enum. An ID with no named value matches no level
            // below, so IsAdmin is false and the full page list is built.
            UserAccessLevel = (UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;
            IsAdmin = UserAccessLevel == UserAccessLevel.Admin || UserAccessLevel == UserAccessLevel.CentralUser;
            HasUserWriteAccess = StatusService.HasUserWriteAccess;
            MonthSelectorVM = new MonthSelectorVM();

            // Must follow the access level assignment, because the page set depends on it.
            InitializeListItems();

            DataService.DataRepository.Refresh(null);
        }

        private void InitializeListItems()
        {
            // ReadOnlyObjectsLimited users get two pages and every other level gets fourteen. In
            // both cases index 0 exists, which OnNavigatedTo relies on.
            if (UserAccessLevel == UserAccessLevel.ReadOnlyObjectsLimited)
            {
                ListTypeItems = new ObservableCollection<ListTypeItem>
                {
                    new ListTypeItem("Notizen Innendienst", nameof(UncheckedNoticesView), new UncheckedNoticesViewVM(this)),
                    new ListTypeItem("Überprüfung Ruhezeiten", nameof(CheckRestTimesView), new CheckRestTimesViewVM(this))
                };
            }
            else
            {
                ListTypeItems = new ObservableCollection<ListTypeItem>
                {
                    new ListTypeItem("Neue Arbeitnehmer (Sofortmeldungen)", nameof(NewEmployeesView), new NewEmployeesViewVM(this)),
                    new ListTypeItem("Freizugebende Änderungen", nameof(UnapprovedItemsView), new UnapprovedItemsViewVM(this)),
                    new ListTypeItem("Notizen Innendienst", nameof(UncheckedNoticesView), new UncheckedNoticesViewVM(this)),
                    new ListTypeItem("Notizen Bereichsleiter", nameof(DevisionManagerNoticesView), new DevisionManagerNoticesViewVM(this)),
                    new ListTypeItem("Massen-Datenübernahme Folgemonat", nameof(MassMonthApplyView), new MassMonthApplyViewVM(this)),
                    new ListTypeItem("Gesperrte Objekte", nameof(LockedObjectsView), new LockedObjectsViewVM(this)),
                    new ListTypeItem("Soll/Ist Vergleich", nameof(DeviationsPlannedRealView), new DeviationsPlannedRealViewVM(this)),
                    new ListTypeItem("Überprüfung Pauschale", nameof(FlatChargeEvaluationView), new FlatChargeEvaluationViewVM(this)),
                    new ListTypeItem("Überprüfung Anlage 2a",nameof(FactorListEvaluationView), new FactorListEvaluationViewVM(this)),
                    new ListTypeItem("Überprüfung max. Zeiten (h, Abw.)", nameof(CheckMaxWorkTimesView), new CheckMaxWorkTimesViewVM(this)),
                    new ListTypeItem("Überprüfung Ruhezeiten", nameof(CheckRestTimesView), new CheckRestTimesViewVM(this)),
                    new ListTypeItem("Urlaubsübernahme Jahreswechsel",nameof(LeaveApplyTurnOfTheYearView), new LeaveApplyTurnOfTheYearViewVM(this)),
                    new ListTypeItem("Export: Mitarbeiter ohne Fehl-/Produktivzeiten", nameof(ExportEmployeesWithoutWorkOrDeviationsView), new ExportEmployeesWithoutWorkOrDeviationsViewVM(this)),
                    new ListTypeItem("Export: Überprüfung Kst. 0", nameof(ExportCostUnitZeroCheckView), new ExportCostUnitZeroCheckViewVM(this)),
                };
            }
        }


        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Unregisters the display region when this view is left; the next selection requests
            // navigation into the same region name again.
            RegionManager.Regions.Remove(LIST_VIEW_REGION_NAME);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both steps complete through callbacks, so IsInitialized and the first selection are
            // set only after the data service is ready and the lookups have arrived.
            DataService.ContinueInitialized((ds) =>
            {
                DataService.SchedulingRepository.GetSchedulingLookups(CurrentUser, result =>
                {
                    SchedulingLookups = result;
                    // The selector is built on the first visit and kept, so the list pages stay
                    // subscribed to the one selector and the filter choice is kept.
                    DevisionManagerSelectorVM ??= new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);
                    RaisePropertyChanged(nameof(DevisionManagerSelectorVM));
                    IsInitialized = true;
                    // Runs on every visit, so the previous page choice is reset to the first
                    // entry, and navigation and OnSelected run for it.
                    SelectedListTypeItem = ListTypeItems[0];
                });
            });
        }

        protected virtual void OnSearchTextChanged()
        {
            // Null, empty or whitespace-only text removes the filter and shows every entry.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(ListTypeItems).Filter = null;
            }
            else
            {
                Predicate<object> filter = (item) =>
                {
                    ListTypeItem oper = (ListTypeItem)item;

                    // Case-insensitive substring match on trimmed text; for example " ruhe "
                    // becomes "ruhe" and matches "überprüfung ruhezeiten".
                    return oper.DisplayName.ToLower().Trim().Contains(SearchText.ToLower().Trim());
                };
                CollectionViewSource.GetDefaultView(ListTypeItems).Filter = filter;
            }
        }

        protected virtual void OnSelectedListTypeItemChanged()
        {
            if (SelectedListTypeItem != null)
            {
                // Navigation uses the view name stored in the entry, which matches the ViewName
                // the view types are registered under.
                RegionManager.RequestNavigate(LIST_VIEW_REGION_NAME, SelectedListTypeItem.ViewName);
                SelectedListTypeItem.ViewModel?.OnSelected();
            }
        }

        public void NavigateToObject(int cObjectID,int? cWorkZoneID,short year,short month)
        {
            var service = Settings;

            // A missing work zone is stored as -1.
            service.LastWorkZone = cWorkZoneID ?? -1;
            service.LastObject = cObjectID;
            service.LastMonth = month;
            service.LastYear = year;

            // The settings are written before the request is published, so handlers of the menu
            // change can read the target object, work zone and month.
            var request = new ChangeMenuRequest() { RequestedMenu = "SchedulingView" };
            Aggregator.GetEvent<PubSubEvent<IChangeMenuRequest>>().Publish(request);
        }
    }
}
