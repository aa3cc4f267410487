// Stand-in for Prism.DryIoc.PrismApplication (Prism is not served by the registry): runs the
// start-up in Prism's order: the container with the framework services, RegisterTypes, the module
// catalog, CreateShell, the modules (RegisterTypes, then OnInitialized), and shows the shell.
using System.Windows;
using Prism.Container.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;

namespace Prism.DryIoc;

public abstract class PrismApplication : Application
{
    private readonly ContainerExtension _container = new();

    public IContainerProvider Container => _container;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Initialize();
    }

    protected virtual void Initialize()
    {
        ConfigureViewModelLocator();
        // Made here, on the UI thread, which the aggregator delivers UIThread subscriptions to.
        _container.RegisterInstance<IEventAggregator>(new EventAggregator());
        _container.RegisterInstance<IRegionManager>(new RegionManager(_container));
        RegisterTypes(_container);
        var catalog = CreateModuleCatalog();
        _container.RegisterInstance(catalog);
        var shell = CreateShell();
        if (shell != null) MainWindow = shell;
        foreach (var type in catalog.Modules)
        {
            var module = (IModule)_container.Resolve(type);
            module.RegisterTypes(_container);
            module.OnInitialized(_container);
        }
        MainWindow?.Show();
    }

    protected virtual void ConfigureViewModelLocator()
    {
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

    protected abstract Window CreateShell();
}
