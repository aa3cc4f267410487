// Stand-in for Prism's DryIoc container extension (Prism.Container.DryIoc; neither Prism nor DryIoc
// is served by the registry). It hands the registrations on to Microsoft.Extensions.DependencyInjection:
// the provider is built on first use and built again after later registrations; singletons keep
// their instance across rebuilds; unregistered concrete classes are built with ActivatorUtilities.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.Container.DryIoc;

public class ContainerExtension : IContainerRegistry, IContainerProvider, IServiceProvider, IServiceProviderIsService
{
    private readonly IServiceCollection _services = new ServiceCollection();
    private readonly Dictionary<string, Type> _views = new();
    private ServiceProvider _provider;

    private IServiceProvider Provider
    {
        get { lock (_services) return _provider ??= _services.BuildServiceProvider(); }
    }

    private void Add(ServiceDescriptor descriptor)
    {
        lock (_services)
        {
            _services.Add(descriptor);
            _provider = null;
        }
    }

    public void Register(Type from, Type to) => Add(from.IsGenericTypeDefinition
        ? ServiceDescriptor.Transient(from, to)
        : ServiceDescriptor.Transient(from, _ => Create(to)));

    public void Register(Type type, Func<object> factoryMethod) => Add(ServiceDescriptor.Transient(type, _ => factoryMethod()));

    public void RegisterScoped(Type from, Type to) => Add(ServiceDescriptor.Scoped(from, _ => Create(to)));

    public void RegisterSingleton(Type from, Type to)
    {
        object instance = null;
        Add(ServiceDescriptor.Singleton(from, _ => instance ??= Create(to)));
    }

    public void RegisterInstance(Type type, object instance) => Add(ServiceDescriptor.Singleton(type, instance));

    public void RegisterForNavigation(Type type, string name)
    {
        lock (_services) _views[name] = type;
    }

    public IServiceProvider GetContainer() => this;

    public object Resolve(Type type) => GetService(type);

    public object Resolve(Type type, string name)
    {
        Type view;
        lock (_services) _views.TryGetValue(name, out view);
        // Only names given to RegisterForNavigation resolve here, and any other name gives null,
        // unlike Prism, which throws on a failed resolve.
        return view != null && type.IsAssignableFrom(view) ? Resolve(view) : null;
    }

    public object GetService(Type serviceType)
    {
        if (serviceType.IsInterface && serviceType.IsInstanceOfType(this)) return this;
        return Provider.GetService(serviceType) ?? (IsConcrete(serviceType) ? Create(serviceType) : null);
    }

    public bool IsService(Type serviceType) => IsConcrete(serviceType)
        || Provider.GetRequiredService<IServiceProviderIsService>().IsService(serviceType);

    private object Create(Type type) => ActivatorUtilities.CreateInstance(this, type);

    private static bool IsConcrete(Type type) => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
        && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
}
