using System.Diagnostics;
using System.Windows;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Regions;
using SOLVONEX.SharedLibrary.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Navigation.Regions;

namespace SOLVONEX.Shell
{
    /// <summary>
    /// Drives the regions of the main shell: the login at start, header and menu after login, the
    /// menu's views in MainRegion, the dialogs in DialogRegion and the logout.
    /// </summary>
    public class NavigationModule : IModule
    {
        private IRegionManager RegionManager { get; set; }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            RegionManager = containerProvider.Resolve<IRegionManager>();
            var aggregator = containerProvider.Resolve<IEventAggregator>();

            aggregator.GetEvent<PubSubEvent<IChangeMenuViewEvent>>().Subscribe(e => Navigate(RegionNames.MAIN_REGION, e.AssociatedView), ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IShowUserDialogEvent>>().Subscribe(OnShowUserDialog, ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Subscribe(_ => RegionManager.Regions[RegionNames.DIALOG_REGION].RemoveAll(), ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IShowVersionDialogEvent>>().Subscribe(_ => Navigate(RegionNames.DIALOG_REGION, WellKnownViews.VERSION_DIALOG_VIEW), ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IShowBugReportDialogEvent>>().Subscribe(_ => Navigate(RegionNames.DIALOG_REGION, WellKnownViews.BUG_REPORT_DIALOG_VIEW), ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IShowUserMessagesEvent>>().Subscribe(_ => Navigate(RegionNames.DIALOG_REGION, WellKnownViews.USER_MESSAGES_VIEW), ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IUserLoginEvent>>().Subscribe(OnUserLogin, ThreadOption.UIThread, true);
            aggregator.GetEvent<PubSubEvent<IUserLogoutEvent>>().Subscribe(OnUserLogout, ThreadOption.UIThread, true);

            Navigate(RegionNames.TOP_OVERLAY, WellKnownViews.LOADING_DIALOG_VIEW);
            Navigate(RegionNames.MAIN_REGION, WellKnownViews.LOGIN_VIEW);
        }

        private void Navigate(string regionName, string viewName, NavigationParameters args = null)
        {
            RegionManager.RequestNavigate(regionName, viewName, args);
        }

        /// <summary>
        /// The dialog view models read the region's Context in their constructors, so it is set
        /// before the navigation creates the view.
        /// </summary>
        private void OnShowUserDialog(IShowUserDialogEvent e)
        {
            RegionManager.Regions[RegionNames.DIALOG_REGION].Context = e.RegionContext;
            Navigate(RegionNames.DIALOG_REGION, e.TargetView, e.Args);
        }

        /// <summary>
        /// The menu, created here, picks its first entry, which replaces the login in MainRegion.
        /// </summary>
        private void OnUserLogin(IUserLoginEvent e)
        {
            Navigate(RegionNames.HEADER_REGION, WellKnownViews.HEADER_VIEW);
            Navigate(RegionNames.MENU_REGION, WellKnownViews.MENU_VIEW);
        }

        /// <summary>
        /// The menu, the lists and the schedule are singletons that read the user's rights once: the
        /// program starts anew at the login, and this instance ends through its closing path, which
        /// writes the logout time and saves the open schedule.
        /// </summary>
        private void OnUserLogout(IUserLogoutEvent e)
        {
            Process.Start(Environment.ProcessPath!, Environment.GetCommandLineArgs().Skip(1));
            Application.Current.MainWindow.Close();
        }
    }
}
