/*
 * View model for the version history dialog. The constructor runs Initialize, which creates the
 * command and the collection, sets the main header and starts a data service operation that reads
 * every version log row. Its completion callback sorts the rows newest first, reads the client
 * file version and an optional ClickOnce update version, builds the sub-header and marks the model
 * initialized. The close command publishes a dialog-close event with a positive result.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;

namespace SOLVONEX.UI.Views.Dialogs
{
    [RegisterDependency]
    public class VersionLogViewVM : NavigationAwareViewModel
    {
        #region Fields

        private string _headerDisplay;
        private string _headerMinorDisplay;

        #endregion Fields

        #region Constructors

        public VersionLogViewVM(ILogger logger, IEventAggregator aggregator, IDataService dataService,
            INavigationStatusService statusService)
            : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;

            Initialize();
        }
        #endregion Constructors

        #region Properties

        public DelegateCommand CloseVersionDialogCommand { get; set; }

        public IDataService DataService { get; private set; }

        public string HeaderDisplay
        {
            get => _headerDisplay;

            set
            {
                _headerDisplay = value;

                RaisePropertyChanged();
            }
        }

        public string HeaderMinorDisplay
        {
            get => _headerMinorDisplay;

            set
            {
                _headerMinorDisplay = value;

                RaisePropertyChanged();
            }
        }

        public bool IsInitialized { get; private set; }

        public INavigationStatusService StatusService { get; set; }

        public ObservableCollection<SOLVONEX.Modules.DataModel.SYS_VersionLog> VersionLogs { get; private set; }

        #endregion Properties

        #region Methods

        private void CloseVersionDialog()
        {
            // Source is left null, so listeners cannot tell which dialog sent the close.
            Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(
                new CloseUserDialogEvent { DialogResult = true }
            );
        }

        private void Initialize()
        {
            // Created before the load starts, so the view binds to this instance and later rows
            // appear through its change notifications.
            VersionLogs = new ObservableCollection<SOLVONEX.Modules.DataModel.SYS_VersionLog>();

            CloseVersionDialogCommand = new DelegateCommand(CloseVersionDialog);

            HeaderDisplay = "Versionshistorie";

            // The first delegate runs the query on the data service; the second receives the
            // finished task and reads its rows through result.Result.
            DataService.ExecuteAsyncOperation(
                dataService => dataService.Context.SYS_VersionLog.ToList(),
                result =>
                {
                    // Sorted descending by creation date, so index 0 holds the newest entry.
                    VersionLogs.AddRange(result.Result.OrderByDescending(x => x.H_CreationDate));

                    var fileVersion = StatusService.ClientVersion.ToString();
                    string version = null;
                    // Any exception while reading the environment turns the update version into
                    // "?".
                    try
                    {
                        // Check if ClickOnce deployment is available
                        if (Environment.GetEnvironmentVariable("ClickOnce_CurrentVersion") != null)
                        {
                            version = Environment.GetEnvironmentVariable("ClickOnce_CurrentVersion");
                            Logger.LogInformation("ClickOnce Version: " + version);
                        }
                        else
                        {
                            Logger.LogDebug("ClickOnce deployment properties are not available.");
                        }
                    }
                    catch (Exception)
                    {
                        version = "?";
                    }
                   
                    string last = null;
                    // Guards the index access, since the table may hold no rows.
                    if (VersionLogs.Any())
                        last = VersionLogs[0].Version;

                    HeaderMinorDisplay =
                        $"Dateiversion: {fileVersion}  Updateversion: {(!string.IsNullOrWhiteSpace(version) ? version : "-")}  Neueste Version: {(!string.IsNullOrWhiteSpace(last) ? last : "-")}";

                    // Set last, after the list and headers are filled; no change notification is
                    // raised for it.
                    IsInitialized = true;
                },
                autoInitialize: true,
                message: "Lade Versionshistorie...",
                sourceName: "SOLVONEX.UI.Views.Dialogs.VersionLogViewVM.InitializeExpanded()"
            );
        }

        #endregion Methods
    }
}
