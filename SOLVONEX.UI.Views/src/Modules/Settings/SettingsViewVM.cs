/*
 * Drives the settings screen: a fixed list of three SettingsItem entries, a search box that
 * filters that list, and a sub-region that shows the view named by the selected entry. Selecting
 * an entry asks the region manager from the service locator to navigate the settings region to
 * that entry's view, or to EmptyView when nothing is selected. This includes the automatic pick of
 * the first entry on navigation. Settings is filled in the constructor, before any navigation or
 * search can run.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Modules.Settings.Items;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Settings
{
    [RegisterDependency]
    public class SettingsViewVM : NavigationAwareViewModel
    {
        #region Fields

        public const string SETTINGS_REGION_NAME = "SettingsViewRegion";

        private string _searchText;
        private SettingsItem _selectedSettingsItem;

        #endregion Fields

        #region Constructors

        public SettingsViewVM(ILogger loggerFacade, IEventAggregator aggregator) : base(loggerFacade, aggregator)
        {
            Initialize();
        }

        #endregion Constructors

        #region Properties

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

        public SettingsItem SelectedSettingsItem
        {
            get => _selectedSettingsItem;
            set
            {
                _selectedSettingsItem = value;
                OnSelectedSettingsItemChanged();
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<SettingsItem> Settings { get; set; }

        #endregion Properties

        #region Methods

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Runs on each navigation to the screen and selects the first entry, which also
            // navigates the settings region through the setter. FirstOrDefault yields null for an
            // empty list, which leads to EmptyView.
            SelectedSettingsItem = Settings.FirstOrDefault();
        }

        protected virtual void OnSelectedSettingsItemChanged()
        {
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(SETTINGS_REGION_NAME, SelectedSettingsItem != null ? SelectedSettingsItem.ViewName : "EmptyView");
        }

        private void Initialize()
        {
            Settings =
            [
                new SettingsItem("Gewerke", "CraftTypesView"),
                new SettingsItem("Faktoren", "FactorTypesView"),
                new SettingsItem("Besondere Feiertage", "SpecialHolidaysView")
            ];
        }

        private void OnSearchTextChanged()
        {
            // Replaces the filter on the default collection view that bindings to Settings share,
            // so the list updates without rebuilding the collection. The lambda reads SearchText
            // each time it is evaluated.
            CollectionViewSource.GetDefaultView(Settings).Filter = (item) =>
            {
                // Case-insensitive substring match on the trimmed search text, while blank or null
                // text shows every entry. Example: "  feier" becomes "feier" and matches
                // "Besondere Feiertage". Only the search text is trimmed, not the display name.
                return string.IsNullOrWhiteSpace(SearchText) || ((SettingsItem)item).DisplayName.ToLower().Contains(SearchText.ToLower().Trim());
            };
        }

        #endregion Methods
    }
}
