/*
 * Provides a monthly report screen: a view whose data context is set to its view model, and a view
 * model that lists the objects to report on and renders the pages for the selected ones. Changing
 * the division manager, month or year rebuilds the object list, and adding or removing items in
 * SelectedObjects sets the IsSelected flag that PrintSelection reads. PrintSelection runs one
 * ReportTask per selected object in the background and fills ResultViews with the combined pages.
 * Setting RenderProcess swaps the progress dialog, and setting ResultFile updates whether Save and
 * Open are enabled. Lookups and the division manager selector are only built after the data
 * service reports it is initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

using SOLVONEX.SharedLibrary.Helper;

using Prism.Commands;
using Prism.Events;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using System.Threading;

using System.Globalization;
using System.Windows;
using System.IO;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.SharedLibrary.GlobalEnums;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    /// <summary>
    /// Interaction logic for ReportingViewV2.xaml
    /// </summary>
    [RegisterDependency(ViewName = "ReportingView2")]
    public partial class ReportingViewV2 : UserControl
    {
        /// <summary>
        /// Assigns the view model before InitializeComponent, so bindings declared in the XAML
        /// resolve against it from the moment the markup loads.
        /// </summary>
        public ReportingViewV2(ReportingViewV2VM viewModel)
        {
            ViewModel = viewModel;

            InitializeComponent();
        }
        /// <summary>
        /// Write-only: the view model is reachable afterwards only through DataContext.
        /// </summary>
        public ReportingViewV2VM ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }

    [RegisterDependency]
    public partial class ReportingViewV2VM : NavigationAwareViewModel
    {
        /// <summary>
        /// Null until LoadLookups has received the scheduling lookups; ReloadObjects dereferences
        /// it.
        /// </summary>
        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private int _pagesCount;
        private bool _printEmptyWorkZones;
        private double _renderProcess;
        private FileInfo _resultFile;
        private Items.EmployeeItem _selectedEmployee;
        /// <summary>
        /// Both filters start enabled.
        /// </summary>
        private bool _onlyJumpers = true;
        private bool _onlyKeyObjects = true;

        /// <summary>
        /// All dependencies are stored before Initialize runs, because Initialize reads
        /// StatusService and DataService.
        /// </summary>
        public ReportingViewV2VM(IDataService dataService, INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator, ILoadingDialogService dialogService)
            : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            DialogService = dialogService;

            Initialize();
        }

        public U_Users CurrentUser { get; set; }

        public IDataService DataService { get; private set; }
        public DevisionManagerSelectorVM DevisionManagerSelectorVM
        {
            get
            {
                return _devisionManagerSelectorVM;
            }

            set
            {
                _devisionManagerSelectorVM = value;
                RaisePropertyChanged(nameof(DevisionManagerSelectorVM));
            }
        }
        public ILoadingDialogService DialogService { get; set; }
        public bool IsAdmin { get; set; }



        public bool IsInitialized { get; set; }
        public Guid LastMessageID { get; set; }
        public MonthSelectorVM MonthSelectorVM { get; private set; }
        /// <summary>
        /// The setter returns early on an unchanged value, so bindings are notified only on a real
        /// change.
        /// </summary>
        public bool OnlyJumpers
        {
            get
            {
                return _onlyJumpers;
            }

            set
            {
                if (value == _onlyJumpers)
                {
                    return;
                }

                _onlyJumpers = value;
                RaisePropertyChanged(nameof(OnlyJumpers));
            }
        }
        public bool OnlyKeyObjects
        {
            get
            {
                return _onlyKeyObjects;
            }

            set
            {
                if (value == _onlyKeyObjects)
                {
                    return;
                }

                _onlyKeyObjects = value;
                RaisePropertyChanged(nameof(OnlyKeyObjects));
            }
        }
        public DelegateCommand OpenCommand { get; set; }
        /// <summary>
        /// Set to the number of pages that PrintSelection produced.
        /// </summary>
        public int PagesCount
        {
            get
            {
                return _pagesCount;
            }

            set
            {
                _pagesCount = value;
                RaisePropertyChanged(nameof(PagesCount));
            }
        }
        public bool PrintEmptyWorkZones
        {
            get
            {
                return _printEmptyWorkZones;
            }

            set
            {
                _printEmptyWorkZones = value;
                RaisePropertyChanged(nameof(PrintEmptyWorkZones));
            }
        }
        public DelegateCommand PrintSelectionCommand { get; private set; }
        public Guid? ProcessMessageID { get; set; }
        /// <summary>
        /// The setter first updates the progress dialog and then notifies bindings; assigning the
        /// same value again still replaces the dialog.
        /// </summary>
        public double RenderProcess
        {
            get
            {
                return _renderProcess;
            }

            set
            {
                _renderProcess = value;
                OnRenderProcessChanged();
                RaisePropertyChanged(nameof(RenderProcess));
            }
        }
        /// <summary>
        /// Assigning a file refreshes whether SaveCommand and OpenCommand can run.
        /// </summary>
        public FileInfo ResultFile
        {
            get
            {
                return _resultFile;
            }

            set
            {
                _resultFile = value;
                OnResultFileChanged();
                RaisePropertyChanged(nameof(ResultFile));
            }
        }
        public DeferrableCollection<ResultViewModel> ResultViews { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public ISchedulingLookupsDataResult SchedulingLookups { get; private set; }
        /// <summary>
        /// Only used to drive IsSelected on the items in Objects; PrintSelection filters Objects by
        /// that flag, not this collection.
        /// </summary>
        public ObservableCollection<ObjectItem> SelectedObjects { get; } = new ObservableCollection<ObjectItem>();
        public ObservableCollection<ObjectItem> Objects { get; } = new ObservableCollection<ObjectItem>();

        public Items.EmployeeItem SelectedEmployee
        {
            get
            {
                return _selectedEmployee;
            }

            set
            {
                _selectedEmployee = value;
                RaisePropertyChanged(nameof(SelectedEmployee));
            }
        }
        public INavigationStatusService StatusService { get; private set; }
        public UserAccessLevel UserAccessLevel { get; set; }

        /// <summary>
        /// FileInfo.Exists reflects the file state when the FileInfo was first queried or
        /// refreshed, not necessarily the disk at call time.
        /// </summary>
        private bool CanOpen()
        {
            return ResultFile != null && ResultFile.Exists;
        }

        private bool CanSave()
        {
            return ResultFile != null && ResultFile.Exists;
        }

        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
        {
            ReloadObjects();
        }

        /// <summary>
        /// Mirrors membership changes onto the items' IsSelected flag. A Reset carries no old
        /// items, so every entry in Objects is deselected instead. Replace and Move actions leave
        /// flags unchanged.
        /// </summary>
        private void OnSelectedObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    foreach(var x in e.NewItems.OfType<ObjectItem>())
                    {
                        x.IsSelected = true;
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:

                    foreach (var x in e.OldItems.OfType<ObjectItem>())
                    {
                        x.IsSelected = false;
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:

                    foreach(var x in Objects)
                    {
                        x.IsSelected = false;
                    }

                    break;
                default:
                    break;
            }
        }

        private void MonthSelectorVM_MonthChanged(MonthItem newMonth)
        {
            ReloadObjects();
        }

        private void MonthSelectorVM_YearChanged(short newYear)
        {
            ReloadObjects();
        }

        /// <summary>
        /// Codes above 100 are used as phase markers. Each call hides the previous dialog, then
        /// shows at most one new one. For 42.37 it shows the page progress as "42.4%". For 0.9 the
        /// int cast gives 0, so no dialog is shown. For exactly 100 only the hide happens. 101
        /// announces writing the pages and 102 announces displaying them.
        /// </summary>
        protected virtual void OnRenderProcessChanged()
        {
            if (ProcessMessageID != null)
            {
                DialogService.HideDialog(ProcessMessageID.Value);
            }
            if (RenderProcess < 100 && (int)RenderProcess != 0)
            {
                ProcessMessageID = DialogService.ShowDialog(string.Format("Erstellen der Seiten {0:F1}%", RenderProcess), false).ID;
            }

            if ((int)RenderProcess == 101)
            {
                ProcessMessageID = DialogService.ShowDialog(string.Format(CultureInfo.InvariantCulture, "Schreiben der Seiten (dieser Vorgang kann sehr lange dauern)"), false).ID;
            }

            if ((int)RenderProcess == 102)
            {
                ProcessMessageID = DialogService.ShowDialog(string.Format(CultureInfo.InvariantCulture, "Anzeigen der Seiten (dieser Vorgang kann sehr lange dauern)"), false).ID;
            }
        }

        /// <summary>
        /// Both commands are created in Initialize, so ResultFile must not be assigned before
        /// Initialize has run.
        /// </summary>
        private void OnResultFileChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies the file next to itself with ".tmp" replaced by ".xps" in its name, for example
        /// "report.tmp" becomes "report.xps", overwriting an existing copy. It then asks the shell
        /// to open that copy. A failed open or any exception during the copy shows the same hint to
        /// use Save As.
        /// </summary>
        private void Open()
        {
            if (System.IO.File.Exists(ResultFile.FullName) && ResultFile.Directory != null)
            {
                try
                {
                    var destPath = System.IO.Path.Combine(ResultFile.Directory.FullName, ResultFile.Name.Replace(".tmp", ".xps"));
                    File.Copy(ResultFile.FullName, destPath, true);
                    if (!Explorer.OpenFile(destPath))
                    {
                        MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "[ReportingViewVM] Could not open file");
                    MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
                }
            }
        }

        /// <summary>
        /// Month and year are read here, before the background work starts, so later selector
        /// changes do not affect a run already in progress.
        /// </summary>
        private void PrintSelection()
        {
            var month = MonthSelectorVM.SelectedMonth.Month;
            var year = MonthSelectorVM.SelectedYear;

            TaskHelper.ExecuteAsync(() =>
            {
                LastMessageID = DialogService.ShowDialog("Laden der Objektdaten (dieser Vorgang kann länger dauern)", false).ID;
                // Starts one report task per object whose IsSelected flag is set; all of them run
                // concurrently and are awaited together below.
                var tasks = Objects.Where(selectedObject => selectedObject.IsSelected).Select(selectedObject => ReportTask.Run(this, year, month, selectedObject.ObjectID)).ToList();

                Task.WaitAll(tasks.Cast<Task>().ToArray());
                DialogService.HideDialog(LastMessageID);

                // Drops objects whose task produced no result, orders the rest by cost unit, then
                // by name, and flattens each object's pages into one list in that order.
                List<ResultViewModel> viewModels = tasks.Where(x => x.Result != null).Select(x => x.Result).OrderBy(x => x.Object.CostUnit).ThenBy(x => x.Object.Name).SelectMany(x => x.ResultViewModels).ToList();

                // This dialog stays open through the completion callback and is hidden there via
                // LastMessageID once the pages have been added.
                LastMessageID = DialogService.ShowDialog($"Erstellen von {viewModels.Count} Seiten (dieser Vorgang kann sehr lange dauern)", false).ID;
                Thread.Sleep(1500);

                return viewModels;
            },
            result =>
            {
                PagesCount = result.Count;

                // The clear and the add run inside the DeferRefresh scope, which ends when the
                // using block disposes it.
                using (ResultViews.DeferRefresh())
                {
                    ResultViews.Clear();
                    ResultViews.AddRange(result);
                }

                DialogService.HideDialog(LastMessageID);
            });


        }

        /// <summary>
        /// Does nothing unless a result file exists and a month is selected, because the suggested
        /// file name is built from the selected year and month.
        /// </summary>
        private void Save()
        {
            if (ResultFile != null && ResultFile.Exists && MonthSelectorVM.SelectedMonth != null)
            {
                // Suggests a name ending in the yyyy-MM form of the first day of the selected
                // month, in the Desktop folder, and asks before overwriting.
                SaveFileDialog dialog = new SaveFileDialog
                {
                    FileName = string.Format(CultureInfo.InvariantCulture, "Arbeitszeitaufzeichnung-{0}.xps", new DateTime(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, 1).ToString("yyyy-MM")),
                    Filter = "XPS Datei|*.xps",
                    FilterIndex = 0,
                    InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
                    OverwritePrompt = true,
                    Title = "Bitte wählen Sie einen Speicherort für die Zusammenfassung",
                    DefaultExt = ".xps",
                    CheckPathExists = true
                };

                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    try
                    {
                        // Copies the result file to the chosen path, replacing any existing file;
                        // errors are logged and the exception text is shown to the user.
                        ResultFile.CopyTo(dialog.FileName, true);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "[ReportingViewVM] Could not save file");
                        MessageBox.Show("Fehler beim speichern: \r\n\r\n" + e);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Objects from the division manager's filtered IDs. An ID is skipped when it is
        /// missing from C_Objects or when its company is missing from C_Companies. New ObjectItem
        /// instances replace the old ones, so any selection flags on the previous items are not
        /// carried over.
        /// </summary>
        private void ReloadObjects()
        {
            var filteredObjs = DevisionManagerSelectorVM.GetFilteredObjects();

            Objects.Clear();
            foreach (var objID in filteredObjs .Where(x => DataService.DataRepository.C_Objects.ContainsKey(x)))
            {
                var obj = DataService.DataRepository.C_Objects[objID];
                if (DataService.DataRepository.C_Companies.ContainsKey(obj.C_CompanyID))
                {
                    Objects.Add(new ObjectItem(obj));
                }
            }
        }

        /// <summary>
        /// Creates the commands, the month selector and the page collection the viewer is bound
        /// to, reads the user's access level and loads the lookups once the data service is ready.
        /// </summary>
        private void Initialize()
        {
            // The commands must exist before ResultFile is ever assigned, since its setter calls
            // RaiseCanExecuteChanged on SaveCommand and OpenCommand.
            PrintSelectionCommand = new DelegateCommand(PrintSelection);
            SaveCommand = new DelegateCommand(Save, CanSave);
            OpenCommand = new DelegateCommand(Open, CanOpen);
            MonthSelectorVM = new MonthSelectorVM();
            MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
            MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;
            CurrentUser = StatusService.CurrentUser;
            // The numeric access type ID from the current user is cast directly to the
            // UserAccessLevel enum.
            UserAccessLevel = (UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;
            // Both the Admin and the CentralUser level count as admin.
            IsAdmin = UserAccessLevel == UserAccessLevel.Admin || UserAccessLevel == UserAccessLevel.CentralUser;
            SelectedEmployee = new Items.EmployeeItem(null);
            ResultViews = new DeferrableCollection<ResultViewModel>();
            SelectedObjects.CollectionChanged += OnSelectedObjectsCollectionChanged;
            // LoadLookups is deferred until the data service signals it is initialized.
            DataService.ContinueInitialized(LoadLookups);
        }

        /// <summary>
        /// Chains three steps: refresh the data repository, then fetch the scheduling lookups for
        /// the current user, then build the division manager selector. Only after all three does
        /// IsInitialized become true and the first object list load.
        /// </summary>
        private void LoadLookups(IDataService dataService)
        {
            DataService.DataRepository.Refresh(() =>
            {


                DataService.SchedulingRepository.GetSchedulingLookups(CurrentUser, result =>
                {

                    SchedulingLookups = result;
                    DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);
                    // Subscribed here because the selector is created only now; from this point
                    // on, each change of division manager rebuilds Objects.
                    DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
                    IsInitialized = true;
                    ReloadObjects();
                }
            );});
        }
    }
}
