/*
 * Hosts a searchable list of form types and shows the selected form's view in a named region. The
 * constructor fills the list with one item. Each navigation to this view waits for the data
 * service, loads scheduling lookups for the current user, builds the object selector and then
 * selects the first item. That selection navigates the region and calls the item's OnSelected.
 * Leaving the view removes the region again.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Forms.Items;
using SOLVONEX.UI.Views.Modules.Forms.Views;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Navigation.Regions;

namespace SOLVONEX.UI.Views.Modules.Forms
{
    [RegisterDependency]
    public class FormsViewVM : NavigationAwareViewModel
    {
        public FormsViewVM(ILogger logger, 
                           IEventAggregator aggregator,
                           IDataService dataService,
                           INavigationStatusService statusService,
                           IRegionManager regionManager) : base(logger, aggregator)
        {
            DataService   = dataService;
            StatusService = statusService;
            RegionManager = regionManager;
            Initialize();
        }

        /// <summary>
        /// Region that receives the selected form type's view; OnNavigatedFrom also removes it by
        /// this name.
        /// </summary>
        public const string FORMS_VIEW_REGION_NAME = "FormsViewRegion";

        public IDataService DataService { get; }
        public ObservableCollection<FormTypeItem> FormTypeItems { get; private set; }
        public ISchedulingLookupsDataResult LookupsResult { get; private set; }
        public ObjectSelectorVM ObjectSelectorVM { get; private set; }
        public IRegionManager RegionManager { get; set; }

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

        public FormTypeItem SelectedFormTypeItem 
        {
            get => _selectedFormTypeItem;
            // Moves the IsSelected flag from the old item's view model to the new one before
            // navigating, so through this setter only the current item stays flagged; null clears
            // the flag without navigating.
            set
            {
                if (_selectedFormTypeItem != null)
                {
                    _selectedFormTypeItem.ViewModel.IsSelected = false;
                }
                _selectedFormTypeItem = value;
                if (_selectedFormTypeItem != null)
                {
                    _selectedFormTypeItem.ViewModel.IsSelected = true;
                }
                OnSelectedFormTypeItemChanged();
                RaisePropertyChanged(nameof(SelectedFormTypeItem));
            }
        }
        public INavigationStatusService StatusService { get; }

        private void Initialize()
        {
            KeepAlive = false;
            
            // Initialize adds a single entry, and OnNavigatedTo relies on it when it picks index
            // 0.
            FormTypeItems = new ObservableCollection<FormTypeItem>
            {
                new FormTypeItem("Sofortmeldung",
                                 nameof(EmployeeAnnouncementView),
                                 new EmployeeAnnouncementViewVM(this))
            };
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Drops the region registration when leaving, so the region name is not left
            // registered with the region manager.
            RegionManager.Regions.Remove(FORMS_VIEW_REGION_NAME);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Lookups are requested only after the data service reports it is initialized.
            // LookupsResult, ObjectSelectorVM and the selection are set inside the lookup
            // callback, so they stay null until it runs.
            DataService.ContinueInitialized(ds =>
            {
                DataService.SchedulingRepository.GetSchedulingLookups(StatusService.CurrentUser,
                                                                      result =>
                {
                    LookupsResult = result;
                    ObjectSelectorVM = new ObjectSelectorVM(DataService,
                                                            StatusService,
                                                            null);
                    // Selecting here triggers region navigation to the item's view and its
                    // OnSelected call.
                    SelectedFormTypeItem = FormTypeItems[0];
                }); // GetSchedulingLookups
            }); // ContinueInitialized
        }


        protected virtual void OnSearchTextChanged()
        {
            // Null or whitespace-only text removes the filter. Otherwise each item is kept on a
            // case-insensitive substring match against the trimmed search text; for example "
            // sofort " keeps "Sofortmeldung".
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(FormTypeItems).Filter = null;
            }
            else
            {
                CollectionViewSource.GetDefaultView(FormTypeItems).Filter =
                    item => ((FormTypeItem) item).DisplayName.ToLower().Contains(SearchText.ToLower().Trim());
            }

        }
        protected virtual void OnSelectedFormTypeItemChanged()
        {
            if (SelectedFormTypeItem != null)
            {
                // Navigation comes before OnSelected, so the item's view model is notified after
                // its view has been requested.
                RegionManager.RequestNavigate(FORMS_VIEW_REGION_NAME,
                                              SelectedFormTypeItem.ViewName);
                SelectedFormTypeItem.ViewModel?.OnSelected();
            }
        }

        private string _searchText;
        private FormTypeItem _selectedFormTypeItem;
    } // public class FormsViewVM
}
