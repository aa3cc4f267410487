// Stand-in for the non-WPF parts of Prism's region navigation (Prism is not served by the registry):
// the interfaces a view or its view model implements to take part in navigation, and the context
// handed to them. The region manager of Prism.Wpf calls them.
namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }
    }
}

namespace Prism.Navigation.Regions
{
    using Prism.Navigation;

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters) => Parameters = parameters;

        public NavigationParameters Parameters { get; }
    }

    public interface IRegionAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface INavigationAware : IRegionAware
    {
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
