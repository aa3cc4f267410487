// Stand-in for Prism.Ioc (Prism is not served by the registry): the registration and resolution
// calls the shell, its modules and the region navigation make. Implemented by
// Prism.Container.DryIoc.ContainerExtension over Microsoft.Extensions.DependencyInjection.
namespace Prism.Ioc;

public interface IContainerRegistry
{
    void Register(Type from, Type to);

    void Register(Type type, Func<object> factoryMethod);

    void RegisterScoped(Type from, Type to);

    void RegisterSingleton(Type from, Type to);

    void RegisterInstance(Type type, object instance);

    /// <summary>Registers a view under the name RequestNavigate is given.</summary>
    void RegisterForNavigation(Type type, string name);

    /// <summary>The live provider: it also sees registrations made after this call.</summary>
    IServiceProvider GetContainer();
}

public interface IContainerProvider
{
    object Resolve(Type type);

    /// <summary>Resolves the view registered for navigation under the name, null if there is none.</summary>
    object Resolve(Type type, string name);
}

public static class ContainerExtensions
{
    public static void Register<T>(this IContainerRegistry registry, Func<T> factoryMethod)
        => registry.Register(typeof(T), () => factoryMethod());

    public static void RegisterInstance<T>(this IContainerRegistry registry, T instance)
        => registry.RegisterInstance(typeof(T), instance);

    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
}
