/*
 * Boots the Prism application on a DryIoc container. Initialize sets up the Serilog pipeline, the
 * global exception hooks, and the German culture and tooltip defaults before handing over to
 * Prism's own startup. Prism's startup then calls RegisterTypes, CreateModuleCatalog and
 * CreateShell. Logging has to exist first, because RegisterTypes wraps the static Log.Logger for
 * Microsoft.Extensions.Logging consumers and the assembly scan logs through it. RegisterTypes ends
 * by pointing the legacy service locator at the container, which the database-context factory and
 * the log enricher both read later.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Shell.Services;
using SOLVONEX.Shell.Windows;
using SOLVONEX.UI.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Prism.Container.DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Serilog.Sinks.File;
using Serilog.Sinks.MSSqlServer;
using Syncfusion.Licensing;
using ILogger = Serilog.ILogger;

namespace SOLVONEX.Shell;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : PrismApplication
{
    public App()
    {
        // Set in the constructor so it applies before any themed window, or the preload in
        // InitializeWpfSettings, asks for theme resources.
        CompatibilitySettings.AllowThemePreload = true;
        StaticSyncContext.Initialize();
    }


    /// <summary>
    /// Routes unhandled exceptions from three sources into HandleException: unobserved tasks, any
    /// thread of the AppDomain, and the UI dispatcher. It needs Application.Current, so Initialize
    /// calls it once the application object exists.
    /// </summary>
    private static void InitializeExceptionHandling()
    {
        TaskScheduler.UnobservedTaskException += (s, e) =>
        {
            if (!e.Observed)
            {
                // Marked observed before handling, so the runtime counts the task exception as
                // dealt with.
                e.SetObserved();
                HandleException(e.Exception);
            }
        };

        AppDomain.CurrentDomain.UnhandledException += (s, e) =>
        {
            // ExceptionObject is typed object, so a thrown value that is not an Exception becomes
            // null here and HandleException skips it. This event cannot keep the process from
            // terminating.
            HandleException(e.ExceptionObject as Exception);
        };

        Application.Current.Dispatcher.UnhandledException += (s, e) =>
        {
            if (!e.Handled)
            {
                // Setting Handled keeps the dispatcher from rethrowing, so the application keeps
                // running after a UI-thread exception.
                e.Handled = true;
                HandleException(e.Exception);
            }
        };


        static void HandleException(Exception? ex)
        {
            if (ex is not null)
            {
                if (ex is AggregateException ae)
                {
                    // Handle visits each inner exception, and because the callback returns true
                    // for all of them, Handle itself does not rethrow.
                    ae.Handle(e =>
                    {
                        NotifyException(e);
                        return true;
                    });
                }
                else
                {
                    NotifyException(ex);
                }
            }
        }

        static void NotifyException(Exception ex)
        {
            if (ex == null) throw new ArgumentNullException(nameof(ex));
        }
    }

    /// <summary>
    /// Order matters: logging comes first so later steps can log, then the exception hooks and the
    /// culture and theme settings. Only then does base.Initialize run, which registers types and
    /// builds the shell.
    /// </summary>
    protected override void Initialize()
    {
        try
        {
            InitializeLogging();
        }
        catch (Exception ex)
        {
            // Each fallback drops one more sink: first the SQL Server sink, then also the file
            // sink, leaving only debug output and console. Failures go to the console because no
            // logger exists yet. If all three attempts fail, Log.Logger keeps its previous value.
            Console.WriteLine("failed to create default logger: " + ex.Message);
            try
            {
                InitializeLogging(useDatabaseLogger: false);
            }
            catch (Exception ex1)
            {
                Console.WriteLine("failed to create logger without db: " + ex1.Message);
                try
                {
                    InitializeLogging(useFileLogger: false, useDatabaseLogger: false);
                }
                catch (Exception ex2)
                {
                    Console.WriteLine("failed to create logger without db and file: " + ex2.Message);
                }
            }
        }
        InitializeExceptionHandling();
        InitializeWpfSettings();

        base.Initialize();

    }
    protected override void ConfigureViewModelLocator()
    {
        base.ConfigureViewModelLocator();
    }

    /// <summary>
    /// Builds the global Serilog logger with Debug as the overall minimum. Debug output, console
    /// and the optional file sink therefore get Debug and above, while the SQL Server sink gets
    /// only Information and above.
    /// </summary>
    private void InitializeLogging(bool useFileLogger = true, bool useDatabaseLogger = true)
    {
        // The database sink writes to a table named Logs and creates it when it is missing.
        MSSqlServerSinkOptions sinkOptions = new MSSqlServerSinkOptions()
        {
            TableName = "Logs",
            AutoCreateSqlTable = true
        };

        var loggerConfiguration = new LoggerConfiguration()
            //use the LogContext enricher (enables FromLogContext)
            .Enrich.FromLogContext()
            //add the database name to each log message
            .Enrich.With(new DatabaseNameEnricher())
            .MinimumLevel.Debug()
            .WriteTo.Debug(restrictedToMinimumLevel: LogEventLevel.Verbose)
            .WriteTo.Console(restrictedToMinimumLevel: LogEventLevel.Verbose);
        if (useFileLogger)
        {
            // Log files go under the per-user local application data folder, in Stundenliste\Logs.
            DirectoryInfo logDirInfo = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Stundenliste", "Logs"));
            if (!logDirInfo.Exists)
            {
                try
                {
                    logDirInfo.Create();
                    logDirInfo.Refresh();
                }
                catch (Exception)
                {
                }
            }
            // The start time in the name gives each run its own file set. Serilog adds a daily
            // suffix on top, stops writing to a file once it reaches 1 GiB (1073741824 bytes), and
            // keeps up to 7 files per name.
            loggerConfiguration.WriteTo.File(Path.Combine(logDirInfo.FullName, $"stundenliste-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.log"),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1073741824,
                retainedFileCountLimit: 7);
        }
        if (useDatabaseLogger)
        {
            loggerConfiguration.WriteTo.MSSqlServer(
                connectionString: ConnectionStringProvider.GetConnectionString(),
                sinkOptions: sinkOptions,
                restrictedToMinimumLevel: LogEventLevel.Information
            );
        }
        // RegisterTypes and the assembly scan read the static logger assigned here.
        Log.Logger = loggerConfiguration.CreateLogger();
    }

    /// <summary>
    /// Creates the <see cref="T:MainShell" />.
    /// </summary>
    protected override Window CreateShell()
    {
        // MainShell carries a singleton registration attribute, so this resolves the shared
        // instance together with its MainShellVM.
        return Container.Resolve<MainShell>();
    }

    protected override IModuleCatalog CreateModuleCatalog()
    {
        var catalog = base.CreateModuleCatalog();
        // WhenAvailable makes Prism initialize the navigation module during startup rather than on
        // demand.
        catalog.AddModule<NavigationModule>(InitializationMode.WhenAvailable);
        return catalog;
    }

    /// <summary>
    /// Must run on the UI thread, because the culture assignments and the captured synchronization
    /// context both target the calling thread.
    /// </summary>
    private static void InitializeWpfSettings()
    {
        // Registered before any Syncfusion control is created.
        SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

        //Setting default language for all forms and windows to de-DE ( needed for date formating )
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage("de-DE")));
        // The default cultures apply to threads created later, while the next two lines set the UI
        // thread itself from Globals.UICulture.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");
        Thread.CurrentThread.CurrentCulture = Globals.UICulture;
        Thread.CurrentThread.CurrentUICulture = Globals.UICulture;

        // Tooltips stay visible for 60000 ms (60 s) and also appear on disabled elements.
        ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(60000));
        ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(true));

        // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
        // synchronization context, which is why this runs on the UI thread.
        StaticSyncContext.SyncScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        //preload current theme so new windows open faster
        Task.Run(async () =>
        {
            // Runs on the thread pool without being awaited, so a failure surfaces only through
            // the UnobservedTaskException hook.
            await ThemeManager.PreloadThemeResourceAsync(ThemeManager.ActualApplicationThemeName);
        });
    }

    /// <summary>
    /// Prism calls this from base.Initialize, after InitializeLogging, so Log.Logger is already
    /// configured when it is wrapped below.
    /// </summary>
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The module types here serve only to reach their assemblies, which are scanned for
        // RegisterDependencyAttribute classes.
        containerRegistry.RegisterAssemblies(
            typeof(ShellModule).Assembly,
            typeof(ViewsModule).Assembly,
            typeof(DataLayerModule).Assembly
        );

        // The lambda runs when the factory is resolved, not when it is registered. It therefore
        // relies on the service locator set at the end of this method and reads the connection
        // string from IConfigService at that moment.
        containerRegistry.Register<IDbContextFactory<Modules.DataModel.TimeScheduleEntities>>(() =>
        {
            var builder = new DbContextOptionsBuilder<Modules.DataModel.TimeScheduleEntities>();
            var connectionString = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IConfigService>().ConnectionString;
            builder.UseSqlServer(connectionString, opt => { });
            return new PooledDbContextFactory<Modules.DataModel.TimeScheduleEntities>(builder.Options);
        });

        // Bridges Serilog into Microsoft.Extensions.Logging. The open generic registration below
        // lets classes such as ApiService receive ILogger<T> built from this factory.
        ILoggerFactory loggerFactory = new SerilogLoggerFactory(Log.Logger);
        ILogger<App> logger = loggerFactory.CreateLogger<App>();

        containerRegistry.RegisterInstance(loggerFactory);
        containerRegistry.RegisterInstance<Microsoft.Extensions.Logging.ILogger>(logger);
        containerRegistry.Register(typeof(ILogger<>), typeof(Logger<>));

        // Must stay last, so every registration above exists before legacy code resolves through
        // the locator.
        global::SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.SetServiceProvider(containerRegistry.GetContainer());
    }

    /// <summary>
    /// Adds a DatabaseName property, taken from ISettingsService.LastDatabase, to each log event.
    /// </summary>
    public class DatabaseNameEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // Both null-conditional steps matter: events logged before the locator is set, or
            // while no database is chosen, pass through without the property.
            var db = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current?.GetInstance<ISettingsService>()?.LastDatabase;
            if (db is null) return;
            var prop = propertyFactory.CreateProperty("DatabaseName", db);
            // FromLogContext runs before this enricher, so a DatabaseName already pushed onto the
            // log context is kept.
            logEvent.AddPropertyIfAbsent(prop);
        }
    }
}
