/*
 * Shows the mass-export screen as a Prism region view. Prism builds a new instance on each
 * navigation, because the view is neither reused nor kept alive. On arrival the view takes its
 * view model from the context object of the region named DialogRegion.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Prism.Navigation.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint
{
    [RegisterDependency(ViewName = "MassExportView")]
    public partial class MassExportView : UserControl, IRegionMemberLifetime, INavigationAware
    {
        public MassExportView()
        {
            InitializeComponent();
        }

        public bool KeepAlive => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {}

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // If the region context is not a MassExportViewVM, the `as` cast leaves DataContext
            // null and the bindings show nothing.
            DataContext = ServiceLocator.Current.GetInstance<IRegionManager>().Regions["DialogRegion"].Context as MassExportViewVM;
        }
    }
}
