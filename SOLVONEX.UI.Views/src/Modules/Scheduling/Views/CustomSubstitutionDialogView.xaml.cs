/*
 * Code-behind for a dialog view that binds to whatever context the "DialogRegion" region holds at
 * the moment the view is constructed. The context is wrapped in a ContextWrapper and used as the
 * DataContext. Because KeepAlive is false, the region discards the view once it is deactivated.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Prism.Navigation.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    [RegisterDependency(ViewName = "CustomSubstitutionDialogView")]
    public partial class CustomSubstitutionDialogView : UserControl, IRegionMemberLifetime
    {
        public bool KeepAlive => false;

        public CustomSubstitutionDialogView()
        {
            // The region's Context is read only once, here. A later change to it is not seen,
            // because WrappedContext is a plain auto-property that raises no change notification.
            DataContext = new ContextWrapper() { WrappedContext = ServiceLocator.Current.GetInstance<IRegionManager>().Regions["DialogRegion"].Context };
            InitializeComponent();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        { }

        public void OnNavigatedTo(NavigationContext navigationContext)
        { }
    }
}
