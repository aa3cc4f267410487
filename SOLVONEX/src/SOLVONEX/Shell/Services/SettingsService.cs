using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace SOLVONEX.Shell.Services
{
    [RegisterDependency(typeof(ISettingsService), DependencyReuse.Singleton)]
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Only these three values are persisted. The other settings live in memory only.
        /// </summary>
        public class ConfigJson
        {
            public string LastDatabase { get; set; }

            public string LastUserLogin { get; set; }

            public int? LastObject { get; set; }
        }

        #region private vars

        private int? _lastObject;

        private string _lastDatabase;

        private string _lastUserLogin;

        private string _cfgFile;

        private bool _isInitialized;

        private readonly Semaphore _semaphore;

        #endregion private vars

        #region constructor

        public SettingsService(ILogger logger)
        {
            _semaphore = new Semaphore(1, 1);
            Logger = logger;
        }

        #endregion constructor

        #region public properties

        public ILogger Logger { get; }

        public string LastDatabase
        {
            get
            {
                // Loading happens lazily on the first getter of a persisted property.
                EnsureInitialized();
                return _lastDatabase;
            }
            set
            {
                // Setters do not trigger loading. A value set before any getter runs is not saved,
                // and the first getter may overwrite it with the stored value.
                if (_lastDatabase != value)
                {
                    _lastDatabase = value;
                    OnSettingsChanged();
                }
            }
        }

        private void EnsureInitialized()
        {
            try
            {
                _semaphore.WaitOne();
                if (!_isInitialized)
                {
                    InitializeSettings();
                    // Set even when InitializeSettings failed, since that method swallows errors,
                    // so loading is attempted only once.
                    _isInitialized = true;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public int? LastDevisionManagerCompany
        {
            get; set;
        }

        public int? LastDevisionManagerUser
        {
            get; set;
        }

        public int? LastEmployeeID
        {
            get; set;
        }

        public short LastMonth
        {
            get; set;
        }

        public int? LastObject
        {
            get
            {
                EnsureInitialized();
                return _lastObject;
            }
            set
            {
                if (_lastObject != value)
                {
                    _lastObject = value;
                    OnSettingsChanged();
                }
            }
        }

        public string LastUserLogin
        {
            get
            {
                EnsureInitialized();
                return _lastUserLogin;
            }
            set
            {
                if (_lastUserLogin != value)
                {
                    _lastUserLogin = value;
                    OnSettingsChanged();
                }
            }
        }

        public int LastWorkZone
        {
            get; set;
        }

        public short LastYear
        {
            get; set;
        }

        public bool Preload
        {
            get; set;
        }

        #endregion public properties

        #region private methods

        private void OnSettingsChanged()
        {
            try
            {
                // Saving before loading could overwrite the stored file with partly empty values.
                if (!_isInitialized)
                {
                    Logger.LogWarning("{Service} cfg not initialized", nameof(SettingsService));
                    return;
                }
                SaveConfig();
                Logger.LogDebug("{Service} saved current config to path {CfgFile}", nameof(SettingsService), _cfgFile);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "{Service} failed to write config to path {CfgFile}", nameof(SettingsService), _cfgFile);
            }
        }

        private void SaveConfig()
        {
            // With no resolved path, nothing is written.
            if (string.IsNullOrWhiteSpace(_cfgFile))
                return;
            var json = new ConfigJson()
            {
                LastDatabase = _lastDatabase,
                LastObject = _lastObject,
                LastUserLogin = _lastUserLogin
            };
            var jsonString = JsonSerializer.Serialize(json);
            File.WriteAllText(_cfgFile, jsonString, Encoding.UTF8);
        }

        /// <summary>
        /// Reads %AppData%\&lt;assembly name&gt;\config.json. If that is absent, it migrates the
        /// newest legacy user.config found under LocalApplicationData\mfPath.
        /// </summary>
        private void InitializeSettings()
        {
            try
            {
                string asmName = typeof(SettingsService).Assembly.GetName().Name;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                _cfgFile = System.IO.Path.Combine(appDataPath, asmName, "config.json");

                if (!File.Exists(_cfgFile))
                {
                    var cfgInfo = new FileInfo(_cfgFile);
                    if (!cfgInfo.Directory.Exists)
                    {
                        cfgInfo.Directory.Create();
                    }
                    string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string mfPath = "daldafen_software_enginee";
                    // Legacy folder names start with the first 25 characters of the assembly name
                    // followed by "_Url".
                    var trimmedAsmName = new string(asmName.Take(25).ToArray());

                    var oldCfg = Directory.GetFiles(Path.Combine(localAppDataPath, mfPath), "user.config", SearchOption.AllDirectories)
                        .Select(x =>
                        {
                            return new FileInfo(x);
                        })
                        .Where(x =>
                        {
                            return x.Directory?.Parent?.Name.StartsWith(trimmedAsmName + "_Url") ?? false;
                        })
                        .OrderByDescending(x =>
                        {
                            var ret = Version.TryParse(x.Directory?.Name ?? "", out Version ver);
                            if (!ret) return "-1";
                            return $"{ver.Major}_{ver.Minor:D2}_{ver.Revision:D2}_{ver.Build:D5}";
                        }).FirstOrDefault();
                    if (oldCfg != null)
                    {
                        var settings = XElement.Parse(File.ReadAllText(oldCfg.FullName, Encoding.UTF8)).Descendants("setting").ToList();
                        // A missing or non-numeric LastObject becomes null.
                        this._lastObject = int.TryParse(settings.FirstOrDefault(x => x.Attribute("name")?.Value == "LastObject")?.Element("value")?.Value ?? "", out var val) ? val : null;
                        this._lastUserLogin = this._lastUserLogin = settings.FirstOrDefault(x => x.Attribute("name")?.Value == "LastUserLogin")?.Element("value")?.Value;
                        this._lastDatabase = this._lastDatabase = settings.FirstOrDefault(x => x.Attribute("name")?.Value == "LastDatabase")?.Element("value")?.Value;
                        // The migrated values are written to config.json, so later starts read the
                        // JSON file instead.
                        SaveConfig();
                    }
                }
                else
                {
                    var jsonString = File.ReadAllText(_cfgFile, Encoding.UTF8);
                    var json = JsonSerializer.Deserialize<ConfigJson>(jsonString);
                    if (json != null)
                    {
                        this._lastObject = json.LastObject;
                        this._lastUserLogin = json.LastUserLogin;
                        this._lastDatabase = json.LastDatabase;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion private methods
    }
}
