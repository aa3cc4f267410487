/*
 * Runs database work against one shared Entity Framework context, created on demand. All
 * ExecuteAsyncOperation overloads funnel into the generic version with two type arguments. That
 * version hands TaskHelper.ExecuteAsync a work delegate and a completion delegate. The work
 * delegate initializes the context under a lock, runs the caller's code with retries and repairs
 * concurrency conflicts, and the completion delegate either reports success or offers a retry.
 * Initialize gets the connection string from the config service, possibly through its callback,
 * before ContinueInitialize builds the context. SaveChanges sends a save of the shared context
 * through the same pipeline.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.Modules.DataLayer;

[RegisterDependencyAttribute<IDataService>(DependencyReuse.Singleton)]
public partial class DataService : IDataService
{
    /// <summary>
    /// Caps counted attempts. With tries starting at 1 and the loop running while tries &lt; 3,
    /// failures at tries 1 and 2 end the loop, so at most two counted attempts run.
    /// </summary>
    private const int _MAX_RETRIES = 3;

    /// <summary>
    /// Makes the check of IsContextInitialized and the call to Initialize one step, so concurrent
    /// operations don't each build a context.
    /// </summary>
    private readonly object _initLock = new();

    /// <summary>
    /// Built on first access to SchedulingRepository and passed this service, not the context.
    /// </summary>
    private readonly Lazy<ISchedulingRepository> _schedulingRepository;

    private readonly Lazy<IUserManagementRepository> _userManagementRepository;

    public string ConnectionString
    {
        get => ConfigService.ConnectionString;
    }

    /// <summary>
    /// Unlike the other two repositories, this one comes from a static Instance and is not
    /// constructed with this service.
    /// </summary>
    public IDataRepository DataRepository => QueryRepositories.DataRepository.Instance;

    public ISchedulingRepository SchedulingRepository => _schedulingRepository.Value;

    public IUserManagementRepository UserManagementRepository => _userManagementRepository.Value;

    public DataService(ILogger logger, IConfigService configService, ILoadingDialogService loadingDialog)
    {
        Logger = logger;
        ConfigService = configService;
        LoadingDialogService = loadingDialog;

        _userManagementRepository = new Lazy<IUserManagementRepository>(() => new QueryRepositories.UserManagementRepository(this));

        _schedulingRepository = new Lazy<ISchedulingRepository>(() => new QueryRepositories.SchedulingRepository(this));
    }


    private IConfigService ConfigService { get; }

    public Modules.DataModel.TimeScheduleEntities? Context { get; private set; }

    public bool IsContextInitialized { get; private set; }

    private ILoadingDialogService LoadingDialogService { get; }

    private ILogger Logger { get; }

    private void ContinueInitialize(Action? completedAction)
    {
        // Replaces any existing context with a new one built from the connection string as it
        // stands now.
        Context = new SOLVONEX.Modules.DataModel.TimeScheduleEntities(ConfigService.ConnectionString);

        // Set only after Context has been assigned, so a caller that sees true does not find
        // Context still unset.
        IsContextInitialized = true;

        completedAction?.Invoke();
    }

    public void ContinueInitialized(Action<IDataService> completedAction)
    {
        // If the context already exists, the callback runs at once on the caller's thread and
        // Initialize is not run again.
        if (IsContextInitialized)
        {
            completedAction(this);

            return;
        }

        Initialize(() => completedAction(this));
    }

    public void ExecuteAsyncOperation(Action<IDataService> asyncAction,
                                      Action<IExecutionResult>? syncAction,
                                      bool autoInitialize = true,
                                      string message = "Laden der Daten ...",
                                      string sourceName = "unknown")
    {
        // Adapts an action with no result to the full overload: the wrapper returns null, the sync
        // object is null, and syncAction is accepted as a handler for the more specific result
        // type.
        ExecuteAsyncOperation<object?, object?>((service, obj) =>
                                                {
                                                    asyncAction(this);
                                                    return null;
                                                },
                                                syncAction,
                                                null!,
                                                autoInitialize,
                                                message,
                                                sourceName);
    }

    public void ExecuteAsyncOperation<TResult>(Func<IDataService, TResult> asyncAction,
                                               Action<IExecutionResult<TResult>>? syncAction,
                                               bool autoInitialize = true,
                                               string message = "Laden der Daten ...",
                                               string sourceName = "unknown")
    {
        // Same adaptation with a typed result; the sync object slot stays null.
        ExecuteAsyncOperation<object?, TResult>((service, obj) => asyncAction(this),
                                                syncAction,
                                                null!,
                                                autoInitialize,
                                                message,
                                                sourceName);
    }

    public void ExecuteAsyncOperation<TSyncObject, TResult>(Func<IDataService, TSyncObject, TResult?> asyncAction,
                                                            Action<IExecutionResult<TSyncObject, TResult>>? syncAction,
                                                            TSyncObject? syncObject,
                                                            bool autoInitialize = true,
                                                            string message = "Laden der Daten ...",
                                                            string sourceName = "unknown")
        where TSyncObject : class?
    {
        // The parameter is copied before the lambda, because the lambda declares its own local
        // with the same name.
        TSyncObject? syncObj = syncObject;

        TaskHelper.ExecuteAsync(delegate
        {
            // A null, empty or whitespace message shows no loading dialog, so the later HideDialog
            // is skipped.
            var loadingDialogMessage = string.IsNullOrWhiteSpace(message)
                                           ? null!
                                           : LoadingDialogService.ShowDialog(message, false);

            var syncObject = syncObj;

            var result = new ExecutionResult<TSyncObject, TResult>
                         {
                             SyncObject = syncObject
                         };

            // Taken once before the loop, so Duration includes the time of every earlier failed
            // attempt.
            var now = DateTime.Now;

            int tries = 1;

            bool retryLoop = true;

            while (tries < _MAX_RETRIES)
            {
                string exInfo;

                try
                {
                    // If the connection string is not yet known, Initialize defers context
                    // creation to the config service callback, so Context may still be unset when
                    // asyncAction runs.
                    lock (_initLock)
                        if (autoInitialize && !IsContextInitialized)
                            Initialize();

                    result.Result = asyncAction(this, syncObject);
                    result.Duration = DateTime.Now - now;
                    Logger.LogDebug("[DataService] Async execution time: {Duration}", result.Duration);
                    result.IsSuccessful = true;
                    break;
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    exInfo = $" //// TRY HANDLE CONCURRENCY FOR EXCEPTION: {ex}";

                    try
                    {
                        foreach (var entry in ex.Entries)
                        {
                            exInfo += $" //// Handling concurrency for: {entry.Entity?.GetType().Name ?? "-unknown entity-"}";

                            // Queries the store's current values for this entry; null means the
                            // row no longer exists.
                            var dbValues = entry.GetDatabaseValues();

                            //// Datensatz in Datenbank nicht mehr vorhanden
                            if (dbValues is null)
                            {
                                // A row already gone needs no delete, so the entry is detached. A
                                // modified row that vanished is marked Added, so the next save
                                // inserts it again.
                                if (entry.State == EntityState.Deleted)
                                    entry.State = EntityState.Detached;
                                else if (entry.State == EntityState.Modified)
                                    entry.State = EntityState.Added;
                            }
                            else if (entry.State == EntityState.Modified)
                                entry.OriginalValues.SetValues(dbValues);
                        }

                        // After a conflict has been handled, this attempt is not counted and the
                        // operation repeats with the same tries value. If the handling itself
                        // throws, the attempt counts.
                        retryLoop = false;
                    }
                    catch (Exception ex2)
                    {
                        exInfo += $" //// COULD NOT HANDLE CONCURRENCY: {ex2}";
                    }
                }
                catch (Exception ex)
                {
                    exInfo = ex.ToString();
                }
                // Reached only on failure, since success leaves the loop with break.
                result.Duration = DateTime.Now - now;

                // Clears any value from the failed attempt so it isn't reported.
                result.Result = default;

                result.IsSuccessful = false;

                Logger.LogError("[DataService] Attempt {tries}: Execution failure after time: {duration}. Error: {exInfo} Source: {sourceName}", tries, result.Duration, exInfo, sourceName);

                if (retryLoop)
                    tries++;
                // Reset so that a later failure without a handled conflict counts again.
                retryLoop = true;
            }

            if (loadingDialogMessage is not null)
                LoadingDialogService.HideDialog(loadingDialogMessage.ID);

            return result;
        },
                            delegate(ExecutionResult<TSyncObject, TResult> result)
                            {
                                // syncAction receives only successful results; a failure never
                                // reaches it.
                                if (syncAction is not null && result.IsSuccessful) syncAction(result);

                                if (!result.IsSuccessful)
                                    LoadingDialogService.ShowDialog($"{Environment.NewLine}Fehler beim Datenbankzugriff: '{message}'{Environment.NewLine}" +
                                                                    $"Bitte überprüfen Sie Ihre Netzwerkverbindung und versuchen Sie den Vorgang zu wiederholen!{Environment.NewLine}" +
                                                                    $"Sollte der Fehler wiederholt auftreten starten Sie das Programm bitte neu.{Environment.NewLine}" +
                                                                    $"Überprüfen Sie im Anschluss zuletzt geänderte Daten, da ggf. Datenverluste entstehen.{Environment.NewLine}",
                                                                    true,
                                                                    () => ExecuteAsyncOperation(asyncAction, syncAction, syncObject, autoInitialize, message, sourceName));
                            });
    }

    public void Initialize(Action? completedAction = null)
    {
        // With a known connection string, initialization completes synchronously before this
        // method returns.
        if (ConfigService.HasConnectionString)
        {
            ContinueInitialize(completedAction);
        }
        else
        {
            // Otherwise completion depends on the config service's callback: true builds the
            // context, false shows an error dialog, and completedAction is then never invoked.
            ConfigService.ContinueInitialized(delegate(bool result)
                                              {
                                                  if (result)
                                                  {
                                                      ContinueInitialize(completedAction);
                                                  }
                                                  else
                                                  {
                                                      LoadingDialogService.ShowDialog("Es ist keine Verbindung zum Datenbankserver verfügbar! Bitte wenden Sie sich an den Support!",
                                                                                      true);
                                                  }
                                              });
        }
    }

    public void SaveChanges(Action<bool>? completedAction = null,
                            string message = "Speichern der Daten...",
                            string sourceName = "unknown")
    {
        ExecuteAsyncOperation(ds =>
                              {
                                  // Locks on the shared context so concurrent saves on it run one
                                  // at a time. This relies on autoInitialize staying at its
                                  // default of true, so that Context exists.
                                  lock (ds.Context!)
                                      ds.Context!.SaveChanges();
                              },
                              result => completedAction?.Invoke(result.IsSuccessful),
                              message: message,
                              sourceName: sourceName);
    }


    /// <summary>
    /// Base result type: each derived level adds one property, so a single instance can be handed
    /// to handlers of the plain, typed or sync-object result interfaces.
    /// </summary>
    private class ExecutionResult : IExecutionResult
    {
        public TimeSpan Duration { get; internal set; }

        public bool IsSuccessful { get; internal set; }
    }

    private class ExecutionResult<TResult> : ExecutionResult, IExecutionResult<TResult>
    {
        public TResult Result { get; internal set; } = default!;
    }

    private class ExecutionResult<TSyncObject, TResult> : ExecutionResult<TResult>, IExecutionResult<TSyncObject, TResult>
    {
        public TSyncObject SyncObject { get; internal set; } = default!;
    }
}
