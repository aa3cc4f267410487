/*
 * Singleton view model that builds the navigation menu from the user's access rights and
 * broadcasts view changes. On construction it fills the menu list, selects the first entry and
 * subscribes to menu-change requests. Each assignment to SelectedItem publishes the new item as an
 * IChangeMenuViewEvent, which other parts use to switch views. A request that names the view
 * already shown republishes the current item instead of selecting it again.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Navigation.Menu;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.UI.Views.Navigation
{
    [RegisterDependency(null, DependencyReuse.Singleton, null)]
    public class MenuViewVM : NavigationAwareViewModel
    {
        private MenuItem _selectedItem;

        public MenuViewVM(INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
        {
            StatusService = statusService;
            Initialize();
        }

        public ObservableCollection<MenuItem> MenuItems { get; private set; }

        public MenuItem SelectedItem
        {
            get { return _selectedItem; }
            // The event is published before PropertyChanged is raised, so subscribers see the view
            // change before bindings update.
            set { _selectedItem = value; OnSelectedItemChanged(); RaisePropertyChanged(); }
        }

        public INavigationStatusService StatusService { get; set; }

        private void Initialize()
        {
            MenuItems = new ObservableCollection<MenuItem>()
            {
                new MenuItem(this, "Stundenlisten", "SchedulingView", true, "clock"),
                new MenuItem(this, "Zollliste", "CustomsListView", true, "man-user"),
                new MenuItem(this, "Berichte", "ReportingView2", true, "clipboard"),
                new MenuItem(this, "Formulare", "FormsView", true, "clip"),
                new MenuItem(this, "Listen", "ListsView", true, "magnifying-glass"),
            };

            if (StatusService.HasUserAdministrativeAccess)
            {
                MenuItems.Add(new MenuItem(this, "Faktorenliste", "FactorListView", true, "star"));
                MenuItems.Add(new MenuItem(this, "Objektübersicht", "ObjectOverviewView", true, "info"));
                MenuItems.Add(new MenuItem(this, "Jahresübersicht", "YearOverviewWeekHoursView", true, "calendar"));
                MenuItems.Add(new MenuItem(this, "Betriebe", "CompanyManagementView", true, "industry"));
                MenuItems.Add(new MenuItem(this, "Arbeitnehmer", "EmployeeManagementView", true, "id"));
                MenuItems.Add(new MenuItem(this, "Benutzer", "UserManagementView", true, "user"));
                MenuItems.Insert(1, new MenuItem(this, "Massendruck", "SchedulingPrintView", true, "print-fast"));
            }

            // Position 4 depends on the admin branch. For non-admins the order is Stundenlisten,
            // Zollliste, Berichte, Formulare, then Abrechnung before Listen. For admins,
            // Massendruck is inserted at index 1 first, which shifts the list, so Abrechnung lands
            // after Berichte and before Formulare.
            MenuItems.Insert(4, new MenuItem(this, "Abrechnung", "EmployeeBillsView", true, "calculator"));

            if (StatusService.HasUserSystemAdminAccess)
            {
                MenuItems.Add(new MenuItem(this, "Einstellungen", "SettingsView", true, "gear"));
            }

            //Select default menu item
            MenuItems[0].SelectItemCommand.Execute(null);

            // This subscription is made after the default selection has already published an event
            // for index 0. Index 0 is always Stundenlisten, because the inserts only target
            // indexes 1 and 4.
            Aggregator.GetEvent<PubSubEvent<IChangeMenuRequest>>().Subscribe(OnChangeMenuRequest);
        }

        /// <summary>
        /// SelectedItem is non-null here because Initialize selects an item before it subscribes. A
        /// view name that matches no menu item is ignored.
        /// </summary>
        private void OnChangeMenuRequest(IChangeMenuRequest request)
        {
            if (SelectedItem.AssociatedView != request.RequestedMenu) //Only change if different from current to prevent loop
            {
                MenuItem requestedMenu = MenuItems.FirstOrDefault(x => x.AssociatedView == request.RequestedMenu);
                if (requestedMenu != null)
                    requestedMenu.SelectItemCommand.Execute(null);
            }
            else
                OnSelectedItemChanged();
        }

        /// <summary>
        /// The selected item is itself the payload; a null selection publishes nothing.
        /// </summary>
        private void OnSelectedItemChanged()
        {
            if (SelectedItem != null)
                Aggregator.GetEvent<PubSubEvent<IChangeMenuViewEvent>>().Publish(SelectedItem as IChangeMenuViewEvent);
        }
    }
}
