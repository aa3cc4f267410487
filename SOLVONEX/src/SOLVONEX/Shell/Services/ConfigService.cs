using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;

namespace SOLVONEX.Shell.Services
{
    [RegisterDependency(typeof(IConfigService), DependencyReuse.Singleton)]
    public class ConfigService : IConfigService
    {
        #region private vars

        /// <summary>
        /// Static, so it serialises InitializeAsync across all instances and only one caller loads
        /// the config at a time.
        /// </summary>
        private static readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Starts at 0, so WaitAsync blocks until the database selection delegate releases it.
        /// </summary>
        private static readonly SemaphoreSlim _dbSelectSemaphore = new SemaphoreSlim(0, 1);

        #endregion private vars

        #region public properties

        public string ConnectionString { get; private set; }

        public string ApiBaseAddress { get; private set; }

        public string ApiKey { get; private set; }

        public bool HasConnectionString { get; private set; }

        public bool IsClientOutOfDate
        {
            get; private set;
        }

        private bool IsInitialized { get; set; }

        private ILoadingDialogService LoadingDialogService { get; set; }

        private ILogger Logger { get; }

        private INavigationStatusService NavigationStatusService { get; set; }

        #endregion public properties

        #region constructor

        public ConfigService(ILogger logger)
        {
            Logger = logger;
        }

        #endregion constructor

        /// <summary>
        /// Fire-and-forget. Exceptions are swallowed, and the continuation runs on a thread-pool
        /// thread, so UI work in it has to be marshalled by the caller.
        /// </summary>
        public async void ContinueInitialized(Action<bool> continuationAction)
        {
            await Task.Run(async () =>
            {
                try
                {
                    await InitializeAsync();

                    // An out-of-date client never reaches the continuation; the blocking dialog
                    // from CheckClientVersion is all the user sees.
                    if (IsClientOutOfDate)
                        return;
                    continuationAction?.Invoke(HasConnectionString);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Compares against the newest required entry in SYS_VersionLog. With no row or an
        /// unparsable version, no check applies.
        /// </summary>
        private void CheckClientVersion(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                var cmd = connection.CreateCommand();
                cmd.CommandText = @"
                    SELECT TOP 1
                    l.Version
                    FROM SYS_VersionLog l
                    WHERE l.IsRequired = 1
                    ORDER BY l.H_CreationDate DESC";

                var tarGetVersion = cmd.ExecuteScalar<string>();
                if (System.Version.TryParse(tarGetVersion, out Version targetVersion))
                {
                    var currentVersion = NavigationStatusService.ClientVersion;
                    if (currentVersion < targetVersion)
                    {
                        this.LoadingDialogService.ShowDialog(
                            $"Ihre Programmversion ist leider veraltet und kann deshalb nicht mehr verwendet werden.\r\n\r\n" +
                            $"Sollte sich das Programm nach einem Neustart nicht automatisch aktualisieren, \r\n" +
                            $"wenden Sie sich bitte an die EDV der Zentrale, damit Sie Ihre Arbeit fortsetzen können!\r\n\r\n" +
                            $"Ihre Version: {currentVersion}   minimal erforderliche Version: {targetVersion}\r\n\r\n", true);
                        this.IsClientOutOfDate = true;
                        throw new InvalidOperationException($"client version too old: {currentVersion} (required: {targetVersion})");
                    }
                }
            }
        }

        private void ConnectCallback(IAsyncResult target)
        {
        }

        /// <summary>
        /// Falls back to an empty array so database selection can still use the config attribute or
        /// the default.
        /// </summary>
        private string[] GetArguments()
        {
            try
            {
                return Environment.GetCommandLineArgs();
            }
            catch (Exception)
            {
                return [];
            }
        }

        private async Task InitializeAsync()
        {
            await _initSemaphore.WaitAsync();
            // Both early exits release the semaphore themselves because they return before the
            // try/finally below.
            if (IsInitialized) { _initSemaphore.Release(); return; }
            if (HasConnectionString) { _initSemaphore.Release(); return; }
            string lastDatabase;
            string defaultDatabase;
            string database;

            try
            {
                HasConnectionString = false;
                var configDoc = XDocument.Load("Resources/config.xml");
                var configRoot = configDoc.Root;

                LoadingDialogService = ServiceLocator.Current.GetInstance<ILoadingDialogService>();
                NavigationStatusService = ServiceLocator.Current.GetInstance<INavigationStatusService>();
                SettingsService = ServiceLocator.Current.GetInstance<ISettingsService>();

                if (configRoot != null)
                {
                    // Precedence: a "database=" command-line argument, then the customDatabase
                    // attribute, then the built-in default. E.g.
                    // "database=SOLVONEX_ServiceScheduling_PREV" selects
                    // SOLVONEX_ServiceScheduling_PREV.
                    database = GetArguments()?.FirstOrDefault(x => x?.StartsWith("database=") ?? false)?.Replace("database=", "") ?? configRoot.Attribute("customDatabase")?.Value;
                    if (string.IsNullOrWhiteSpace(database)) database = "SOLVONEX_ServiceScheduling";
                    defaultDatabase = database;

                    lastDatabase = SettingsService.LastDatabase;

                    // The delegate releases _dbSelectSemaphore as its last step, and the wait
                    // below resumes only then. So database holds the final selection however
                    // ExecuteSync schedules the delegate.
                    await TaskHelper.ExecuteSync(() =>
                    {
                        var allowedDatabases = new Dictionary<string, string>
                        {
                            { "Ellenex", "SOLVONEX_ServiceScheduling" },
                            { "Ellenex Archiv 2012-2020", "SOLVONEX_ServiceScheduling_ARCHIV_2012_2020" },
                            { "Firma MS", "SOLVONEX_ServiceScheduling_MS" },
                            { "Intern", "SOLVONEX_ServiceScheduling_INTERN" },
                            { "Preview / Testsystem", "SOLVONEX_ServiceScheduling_PREV" },
                        };
                        // The dialog appears only when no database is stored, or when Ctrl or
                        // Shift is held during startup. Otherwise the stored choice is reused.
                        if (string.IsNullOrWhiteSpace(lastDatabase) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            var newDatabase = Windows.DatabaseSelectionWindow.ShowDialog(lastDatabase ?? defaultDatabase, allowedDatabases.ToArray());
                            // An empty or cancelled selection keeps the previously stored
                            // database.
                            if (!string.IsNullOrWhiteSpace(newDatabase))
                                SettingsService.LastDatabase = newDatabase;
                        }

                        database = SettingsService.LastDatabase ?? defaultDatabase;
                        _dbSelectSemaphore.Release();
                    }); // Release semaphore after anything happened, auto delay
                    await _dbSelectSemaphore.WaitAsync(); // Own semaphore to wait for the selection

                    // Any database other than the default is flagged in the window title so the
                    // user can see it.
                    if (database != defaultDatabase)
                    {
                        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                        eventAggregator.GetEvent<PubSubEvent<IChangeApplicationTitleEvent>>().Publish(new ChangeApplicationTitleEvent()
                        {
                            NewTitle = "Stundenlisten !!! ACHTUNG: ABWEICHENDE DATENBANK: " + database,
                        });
                    }

                    // Servers are tried in document order, and the first that answers wins. A
                    // missing port becomes -1 and is skipped. A non-numeric port throws into the
                    // outer catch, which leaves IsInitialized false.
                    foreach (var server in configRoot.Elements("server"))
                    {
                        var ip = server.Attribute("ip")?.Value;
                        var port = int.Parse(server.Attribute("port")?.Value ?? "-1");
                        if (!string.IsNullOrWhiteSpace(ip) && port > 0)
                        {
                            var msg = LoadingDialogService.ShowDialog("Verbindungsaufbau zu Server: " + ip);
                            try
                            {
                                // A 3-second TCP probe filters out unreachable servers before the
                                // SQL connection, whose timeout is 10 seconds.
                                var ok = await TestConnectionAsync(ip, port, 3);
                                if (ok)
                                {
                                    var connectionString = new SqlConnectionStringBuilder()
                                    {
                                        DataSource = $"{ip},{port}",
                                        InitialCatalog = database,
                                        UserID = CredentialStore.GetUserName(),
                                        Password = CredentialStore.GetPassword(),
                                        MultipleActiveResultSets = true,
                                        ConnectTimeout = 10,
                                        Encrypt = false
                                    }.ToString();

                                    // Must be set before ReadDbSettings, which opens its context
                                    // with ConnectionString.
                                    ConnectionString = connectionString;

                                    ReadDbSettings();
                                    HasConnectionString = true;
                                    LoadingDialogService.HideDialog(msg.ID);
                                    // Cleared so the finally block does not hide the same message
                                    // again.
                                    msg = null;

                                    // Runs after HasConnectionString is set, so an out-of-date
                                    // exception caught below keeps the connection string.
                                    CheckClientVersion(connectionString);
                                    break;
                                }
                                else continue;
                            }
                            catch (Exception)
                            {
                                // Keeps a connection string already established when only a later
                                // step, such as the version check, threw.
                                if (!HasConnectionString) ConnectionString = null;
                                continue;
                            }
                            finally
                            {
                                if (msg != null) LoadingDialogService.HideDialog(msg.ID);
                            }
                        }
                    }
                }
                // Reached even when no server answered. Later calls then return early with
                // HasConnectionString still false.
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while reading config");
            }
            finally
            {
                _initSemaphore.Release();
            }
        }

        /// <summary>
        /// Missing setting rows yield empty strings, never null.
        /// </summary>
        private void ReadDbSettings()
        {
            using var ctx = new TimeScheduleEntities(ConnectionString);
            var settings = ctx.SYS_Settings.ToList();
            this.ApiKey = settings.FirstOrDefault(x => x.SettingKey == "ApiKey")?.SettingValue ?? "";
            this.ApiBaseAddress = settings.FirstOrDefault(x => x.SettingKey == "ApiBaseAddress")?.SettingValue ?? "";
        }

        public ISettingsService SettingsService
        {
            get; set;
        }

        private class ChangeApplicationTitleEvent : IChangeApplicationTitleEvent
        {
            public string NewTitle
            {
                get; set;
            }
        }

        /// <summary>
        /// Returns true only if the TCP connect completes within timeout seconds. Every failure is
        /// logged at debug level and yields false.
        /// </summary>
        private async Task<bool> TestConnectionAsync(string ip, int port, int timeout)
        {
            bool result = false;
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
            var start = DateTimeOffset.Now;
            try
            {
                using (TcpClient tcpSocket = new TcpClient())
                {
                    await tcpSocket.ConnectAsync(ip, port, cts.Token);
                    Logger.LogDebug("[TestConnection] Connection {Ip}:{Port} successfull after {Milliseconds} milliseconds", ip, port, (DateTimeOffset.Now - start).TotalMilliseconds);
                    result = true;
                }
            }
            catch(OperationCanceledException)
            {
                Logger.LogDebug("[TestConnection] Connection {Ip}:{Port} failed after timeout of {Timeout} seconds", ip, port, timeout);
            }
            catch(Exception ex)
            {
                Logger.LogDebug(ex, "[TestConnection] Connection {Ip}:{Port} failed after other error", ip, port);
            }
            return result;
        }
    }
}
