// Stand-in for Prism.Modularity (Prism is not served by the registry): the module catalog the shell
// fills and PrismApplication initialises (IModule.RegisterTypes, then OnInitialized).
using Prism.Ioc;

namespace Prism.Modularity;

public enum InitializationMode
{
    WhenAvailable
}

public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);

    void OnInitialized(IContainerProvider containerProvider);
}

public interface IModuleCatalog
{
    IEnumerable<Type> Modules { get; }

    void AddModule<T>(InitializationMode mode) where T : IModule;
}

public class ModuleCatalog : IModuleCatalog
{
    private readonly List<Type> _modules = new();

    public IEnumerable<Type> Modules => _modules;

    public void AddModule<T>(InitializationMode mode) where T : IModule => _modules.Add(typeof(T));
}
