// Stand-in for Prism's region manager (Prism.Navigation.Regions; Prism is not served by the
// registry). A ContentControl becomes a region through the RegionName attached property.
// RequestNavigate shows the view registered for navigation under the given name: an existing view of
// the region is reused when its INavigationAware parts say IsNavigationTarget; the view left is told
// OnNavigatedFrom, loses IActiveAware.IsActive and is dropped when IRegionMemberLifetime.KeepAlive is
// false; the view shown gets IsActive and OnNavigatedTo. View and DataContext are both told.
// RemoveAll drops every view of the region and empties its host.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Navigation.Regions;

public interface IRegion
{
    object Context { get; set; }

    void RemoveAll();
}

public interface IRegionManager
{
    IDictionary<string, IRegion> Regions { get; }

    void RequestNavigate(string regionName, string source);

    void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
}

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    // The application's region manager, which regions declared in XAML join.
    private static RegionManager _current;

    private readonly IContainerProvider _container;

    public RegionManager(IContainerProvider container)
    {
        _container = container;
        _current = this;
    }

    public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();

    public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

    // A host made again (its view was dropped) registers its region again under the same name.
    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ContentControl host && e.NewValue is string name && _current != null)
            _current.Regions[name] = new Region { Host = host };
    }

    public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

    public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
    {
        if (!Regions.TryGetValue(regionName, out var r) || r is not Region region) return;
        var context = new NavigationContext(navigationParameters ?? new NavigationParameters());
        var active = region.Host.Content;
        var view = region.Views.FirstOrDefault(v => v.Value == source
            && Parts<INavigationAware>(v.Key).All(n => n.IsNavigationTarget(context))).Key;
        if (active != null && active != view)
            foreach (var n in Parts<INavigationAware>(active)) n.OnNavigatedFrom(context);
        view ??= _container.Resolve(typeof(object), source);
        if (view == null) return;
        if (active != null && active != view)
        {
            foreach (var a in Parts<IActiveAware>(active)) a.IsActive = false;
            if (Parts<IRegionMemberLifetime>(active).Any(l => !l.KeepAlive)) region.Views.Remove(active);
        }
        region.Views[view] = source;
        region.Host.Content = view;
        foreach (var a in Parts<IActiveAware>(view)) a.IsActive = true;
        foreach (var n in Parts<INavigationAware>(view)) n.OnNavigatedTo(context);
    }

    // The view and its DataContext, each where it implements T.
    private static IEnumerable<T> Parts<T>(object view) where T : class
    {
        if (view is T v) yield return v;
        if ((view as FrameworkElement)?.DataContext is T dc && !ReferenceEquals(dc, view)) yield return dc;
    }

    private class Region : IRegion
    {
        public ContentControl Host { get; init; }

        // The views the region keeps, with the name each was navigated to under.
        public Dictionary<object, string> Views { get; } = new();

        public object Context { get; set; }

        public void RemoveAll()
        {
            Views.Clear();
            Host.Content = null;
        }
    }
}
