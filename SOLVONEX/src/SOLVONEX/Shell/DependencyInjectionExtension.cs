/*
 * Scans the given assemblies for concrete classes marked with RegisterDependencyAttribute and
 * registers each one in the Prism container. A class becomes a navigation target when its
 * attribute names a view; otherwise it gets a transient, scoped or singleton lifetime. Every
 * registration is logged at Debug level through the static Serilog logger, so that logger should
 * be configured before this runs.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.Shell;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Reflection;
using ILogger = Serilog.ILogger;

namespace SOLVONEX.Shell
{
    /// <summary>
    /// This class provides an extension method for the IContainerRegistry interface to scan and register assemblies for dependency injection.
    /// </summary>
    public static class DependencyInjectionExtension
    {
        /// <summary>
        /// Registers all classes decorated with the RegisterDependencyAttribute in the specified assemblies with the given container registry.
        /// </summary>
        /// <param name="containerRegistry">The container registry to register the classes with.</param>
        /// <param name="assemblies">The assemblies to scan for classes.</param>
        public static IContainerRegistry RegisterAssemblies(this IContainerRegistry containerRegistry, params Assembly[] assemblies)
        {

            foreach (Assembly assembly in assemblies)
            {
                ILogger logger = Serilog.Log.Logger.ForContext<App>();
                logger.Debug("Registering assembly {Assembly} with container", assembly.FullName);
                // Find all classes in the assembly that are defined with the RegisterDependencyAttribute.
                var decoratedTypes = assembly.GetTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(RegisterDependencyAttribute), false));

                // Only non-abstract classes with the attribute declared directly on them count,
                // because inheritance is not searched. A type that fails to load makes GetTypes
                // throw ReflectionTypeLoadException and stops the whole scan.
                foreach (var decoratedType in decoratedTypes)
                {
                    var registerDependencyAttribute = decoratedType.GetCustomAttribute<RegisterDependencyAttribute>(false);

                    // Without RegisterAsType the class is registered as itself, and with it as
                    // that service type. For example, a class Foo marked with service type IFoo
                    // and Singleton reuse ends up as RegisterSingleton(IFoo, Foo).
                    Type fromType = registerDependencyAttribute.RegisterAsType ?? decoratedType;
                    Type toType = decoratedType;
                    string viewName = registerDependencyAttribute.ViewName;

                    // A view name switches to navigation registration and skips the lifetime
                    // switch. Combining it with a service type throws, which aborts the rest of
                    // the scan.
                    if (!string.IsNullOrWhiteSpace(viewName))
                    {
                        if (registerDependencyAttribute.RegisterAsType != null)
                        {
                            throw new InvalidOperationException("RegisterAsType and Name cannot be used together.");
                        }

                        containerRegistry.RegisterForNavigation(fromType, viewName);

                        logger.Debug("    registerd {From} for {Reuse} with name {ViewName}", fromType.FullName, "Navigation", (string?)viewName);
                        continue;
                    }
                    else
                    {
                        // A Reuse value outside these three cases registers nothing but is still
                        // logged below.
                        switch (registerDependencyAttribute.Reuse)
                        {
                            case DependencyReuse.Transient:
                                containerRegistry.Register(fromType, toType);
                                break;
                            case DependencyReuse.Scoped:
                                containerRegistry.RegisterScoped(fromType, toType);
                                break;
                            case DependencyReuse.Singleton:
                                containerRegistry.RegisterSingleton(fromType, toType);
                                break;
                        }
                    }

                    // Only the log text differs: self-registrations print one type, service
                    // registrations print both.
                    if (fromType == toType)
                    {
                        logger.Debug("    registerd {From} as {Reuse}", fromType.FullName, registerDependencyAttribute.Reuse);
                    }
                    else
                    {
                        logger.Debug("    registerd {From} with implementation {To} as {Reuse}", fromType.FullName, toType.FullName, registerDependencyAttribute.Reuse);
                    }
                }
            }
            // Returns the same registry so calls can be chained.
            return containerRegistry;
        }
    }
}
