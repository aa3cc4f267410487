namespace SOLVONEX.SharedLibrary.LegacyServiceLocation;

using System;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Service Locator. Wird aus verschiedenen Userinterfaces verwendet um Zugriff auf die registrierten
/// Dienste zu bekommen. Die Dienste werden über den gesetzten IServiceProvider aufgelöst.
/// </summary>
public class ServiceLocator
{
    private ServiceLocator()
    {
    }

    /// <summary>
    /// Created lazily and thread-safely on first access, so every caller shares one instance.
    /// </summary>
    private static readonly Lazy<ServiceLocator> InstanceFactory = new(() => new ServiceLocator(), true);

    public static ServiceLocator Current => InstanceFactory.Value;
    private IServiceProvider _serviceProvider;


    /// <summary>
    /// Returns null when no provider has been set yet or the service is not registered.
    /// </summary>
    public T GetInstance<T>() where T : class
    {
        return _serviceProvider?.GetService<T>();
    }

    /// <summary>
    /// Must be called at startup before any GetInstance call, otherwise every lookup yields null.
    /// </summary>
    public void SetServiceProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
}
