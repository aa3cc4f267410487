/*
 * Lists the employees who work in a chosen month, filtered by a division manager, and turns the
 * ticked ones into a factor list, either as a rendered PDF or as a semicolon-separated CSV export.
 * Picking a month, year or manager fills WorkingEmployees through LoadAssignableEmployees, then
 * rebuilds Employees through ReloadEmployees. PrintSelection and ExportSelection load a PrintTask
 * per selected employee in parallel batches, order the results and flatten them into page models.
 * Those go to PdfRenderer or CreateCsvExport. LastMessageID and ProcessMessageID track the loading
 * dialogs that both paths open and close.
 */
#region Imports

using System.Collections.Specialized;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

#endregion

namespace SOLVONEX.UI.Views.Modules.FactorList
{
    [RegisterDependency(DependencyReuse.Scoped)]
    public class FactorListViewVM : NavigationAwareViewModel
    {
        #region Backing Fields

        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private int _pagesCount;
        private string _pdfFile;
        private bool _printEmptyEmployees;
        /// <summary>
        /// Besides render percentages, this holds the values 101 and 102, which
        /// OnRenderProcessChanged maps to their own dialog texts.
        /// </summary>
        private double _renderProcess;

        #endregion

        #region Constructors

        /// <summary>
        /// The services must be stored before Initialize runs, because Initialize reads
        /// StatusService and DataService at once.
        /// </summary>
        public FactorListViewVM(
            IDataService dataService,
            INavigationStatusService statusService,
            ILogger logger,
            IEventAggregator aggregator,
            ILoadingDialogService dialogService
        ) : base(logger, aggregator)
        {
            this.DataService = dataService;
            this.StatusService = statusService;
            this.DialogService = dialogService;

            this.Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilt from scratch by ReloadEmployees; PrintSelection and ExportSelection read the
        /// IsSelected flag of these items, not SelectedEmployees, to decide whom to load.
        /// </summary>
        public ObservableCollection<EmployeeItem> Employees { get; } = new ObservableCollection<EmployeeItem>();

        public U_Users CurrentUser { get; set; }
        public IDataService DataService { get; }

        public DevisionManagerSelectorVM DevisionManagerSelectorVM
        {
            get { return this._devisionManagerSelectorVM; }
            set
            {
                this._devisionManagerSelectorVM = value;
                this.RaisePropertyChanged();
            }
        }

        public ILoadingDialogService DialogService { get; set; }
        public DelegateCommand ExportSelectionCommand { get; private set; }
        /// <summary>
        /// True for Admin and CentralUser, as computed in Initialize from the current user's access
        /// type.
        /// </summary>
        public bool IsAdmin { get; set; }
        /// <summary>
        /// Set only at the end of the lookup callback started in Initialize or ReloadData; until
        /// then month, year and PrintEmptyEmployees changes are ignored, because
        /// DevisionManagerSelectorVM is still null.
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// UUID der letzten Nachricht
        /// </summary>
        public Guid LastMessageID { get; set; }

        public MonthSelectorVM MonthSelectorVM { get; private set; }
        public DelegateCommand OpenCommand { get; set; }

        public int PagesCount
        {
            get { return this._pagesCount; }
            set
            {
                this._pagesCount = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The setter calls OnPdfFileChanged first, so Save and Open re-check whether the file
        /// exists each time a path is set or cleared.
        /// </summary>
        public string PdfFile
        {
            get { return this._pdfFile; }
            set
            {
                this._pdfFile = value;
                this.OnPdfFileChanged();
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Changing this reloads the working employees and the list once IsInitialized is true; the
        /// flag itself is not read anywhere else in this class.
        /// </summary>
        public bool PrintEmptyEmployees
        {
            get { return this._printEmptyEmployees; }
            set
            {
                this._printEmptyEmployees = value;
                this.OnPrintEmptyEmployeesChanged();
                this.RaisePropertyChanged();
            }
        }

        public DelegateCommand PrintSelectionCommand { get; private set; }

        /// <summary>
        /// UUID der Process Nachricht
        /// </summary>
        public Guid? ProcessMessageID { get; set; }

        /// <summary>
        /// Changes to this collection are mirrored onto each item's IsSelected flag by
        /// OnSelectedEmployeesCollectionChanged.
        /// </summary>
        public ObservableCollection<EmployeeItem> SelectedEmployees { get; } = new ObservableCollection<EmployeeItem>();

        /// <summary>
        /// Prozess-Rendering
        /// </summary>
        public double RenderProcess
        {
            get { return this._renderProcess; }
            set
            {
                this._renderProcess = value;
                this.OnRenderProcessChanged();
                this.RaisePropertyChanged();
            }
        }

        public DelegateCommand SaveCommand { get; set; }
        public ISchedulingLookupsDataResult? SchedulingLookups { get; private set; }
        public INavigationStatusService StatusService { get; }
        public UserAccessLevel UserAccessLevel { get; set; }
        /// <summary>
        /// Starts as an empty list in Initialize and is replaced by the repository result whenever
        /// a valid month is chosen.
        /// </summary>
        public IList<IWorkingEmployee> WorkingEmployees { get; set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Ereignishandler für das Ändern des ausgewählten Divisionsmanagers im DevisionManagerSelectorVM.
        /// </summary>
        /// <param name="selectedDevisionManager">Der ausgewählte Divisionsmanager.</param>
        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
        {
            // Only refilters the already loaded WorkingEmployees; a manager change does not query
            // the repository again.
            this.ReloadEmployees();
        }

        /// <summary>
        /// Ereignishandler für das Ändern des ausgewählten Monats im MonthSelectorVM.
        /// </summary>
        /// <param name="newMonth">Der neu ausgewählte Monat.</param>
        private void MonthSelectorVM_MonthChanged(MonthItem newMonth)
        {
            // Year or month changes fetch the working employees again before rebuilding the list.
            if (this.IsInitialized)
            {
                this.LoadAssignableEmployees(this.ReloadEmployees);
            }
        }

        /// <summary>
        /// Ereignishandler für das Ändern des ausgewählten Jahres im MonthSelectorVM.
        /// </summary>
        /// <param name="newYear">Das neu ausgewählte Jahr.</param>
        private void MonthSelectorVM_YearChanged(short newYear)
        {
            if (this.IsInitialized)
            {
                this.LoadAssignableEmployees(this.ReloadEmployees);
            }
        }

        private void OnSelectedEmployeesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move actions fall through the switch with no effect on IsSelected.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var item in e.NewItems!.OfType<EmployeeItem>())
                        {
                            item.IsSelected = true;
                        }

                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var item in e.OldItems!.OfType<EmployeeItem>())
                        {
                            item.IsSelected = false;
                        }

                        break;
                    }
                // A Reset carries no OldItems, so every item in Employees is unselected instead.
                case NotifyCollectionChangedAction.Reset:
                    {
                        foreach (var item in this.Employees)
                        {
                            item.IsSelected = false;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Ereignishandler für die Fortschrittsänderung des Renderers.
        /// </summary>
        /// <param name="process">Der aktuelle Fortschritt im Renderprozess.</param>
        private void renderer_RenderProcessChanged(double process)
        {
            // Progress is raised while Render runs inside the background delegate of
            // PrintSelection; the value goes through TaskHelper.ExecuteSync before being set,
            // because setting it shows and hides dialogs.
            TaskHelper.ExecuteSync(() =>
            {
                this.RenderProcess = process;
            });
        }

        #endregion

        #region Methods

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Leaving the view clears the path, which disables Save and Open; the file on disk is
            // not touched.
            this.CleanPdf();
        }

        #endregion

        #region Overrides of PropertyChangedBase

        protected virtual void OnPdfFileChanged()
        {
            // Prism DelegateCommands do not re-evaluate CanExecute by themselves, so without these
            // calls the buttons would keep the state from the previous path.
            this.SaveCommand.RaiseCanExecuteChanged();
            this.OpenCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handles changes to the render process.
        /// </summary>
        protected virtual void OnRenderProcessChanged()
        {
            // The previous progress dialog is always closed first, even when the new value opens
            // no new dialog, as with exactly 100.
            if (this.ProcessMessageID.HasValue)
            {
                this.DialogService.HideDialog(this.ProcessMessageID.Value);
            }

            // The int cast truncates, so values from 0 up to below 1 show nothing; for example 0.7
            // casts to 0, while 42.35 shows "42.4%".
            if (this.RenderProcess < 100 && (int)this.RenderProcess != 0)
            {
                this.ProcessMessageID = this.DialogService.ShowDialog($"Erstellen der Seiten {RenderProcess:F1}%", false).ID;
            }

            // Spezielle Behandlung für die Werte 101 und 102
            if ((int)this.RenderProcess == 101)
            {
                this.ProcessMessageID = this.DialogService.ShowDialog("Schreiben der Seiten", false).ID;
            }

            // 102 shows a dialog that stays open until PrintSelection's completion callback hides
            // it through ProcessMessageID.
            if ((int)this.RenderProcess == 102)
            {
                this.ProcessMessageID = this.DialogService.ShowDialog("Schreiben erfolgreich, PDF Dokument wird geladen!", false).ID;
            }
        }

        #endregion

        #region Command Implementations

        private bool CanOpen()
        {
            // The file's existence is checked only when CanExecute is re-queried, which here
            // happens when PdfFile changes.
            return this.PdfFile != null && File.Exists(this.PdfFile);
        }

        private bool CanSave()
        {
            return this.PdfFile != null && File.Exists(this.PdfFile);
        }

        private void CleanPdf()
        {
            // Goes through the PdfFile setter, so the command states update as well.
            this.PdfFile = null;
        }

        private void ExportSelection()
        {
            // The old PDF path is cleared first, so Save and Open are disabled while the export
            // runs.
            this.CleanPdf();
            var month = this.MonthSelectorVM.SelectedMonth!.Month;
            var year = this.MonthSelectorVM.SelectedYear;

            TaskHelper.ExecuteAsync(
                () =>
                    {
                        // This delegate runs through TaskHelper.ExecuteAsync, and its return value
                        // is passed to the second delegate below.
                        this.LastMessageID = this.DialogService.ShowDialog("Laden der Arbeitnehmerdaten (dieser Vorgang kann länger dauern)", false)
                            .ID;

                        var result = new List<PrintTask>();
                        var employees = this.Employees.Where(x => x.IsSelected).ToList();
                        // Employees are loaded in batches of this size. For example, 25 selected
                        // employees with a step of 10 run as batches of 10, 10 and 5.
                        var step = TaskHelper.MaximumParallelQueryTasks;

                        for (var i = 0; i < employees.Count; i += step)
                        {
                            var tasks = employees.Skip(i)
                                .Take(step)
                                .ToList()
                                .Select(x => PrintTask.Run(year,
                                    month, x.Employee))
                                .ToList();

                            // Each batch is awaited completely before the next starts, which caps
                            // the number of concurrent PrintTask.Run calls at step.
                            Task.WaitAll(tasks.Cast<Task>().ToArray());

                            foreach (var t in tasks)
                            {
                                // Employees whose task yields null are dropped without a message.
                                if (t.Result != null)
                                {
                                    result.Add(t.Result);
                                }
                            }
                        }

                        this.DialogService.HideDialog(this.LastMessageID);
                        // An employee is kept if at least one page model has zones, and then all
                        // of that employee's page models are taken, including ones without zones.
                        // These produce rows of 0.00. Rows are ordered by employee number, then
                        // last and first name.
                        var pms = result.Where(x => x.ResultPageModels.Any(y => y.EmployeeZones.Any()))
                            .OrderBy(x => x.Employee.EmployeeNumber)
                            .ThenBy(x => x.Employee.LastName)
                            .ThenBy(x => x.Employee.FirstName)
                            .SelectMany(x => x.ResultPageModels)
                            .ToList();

                        this.LastMessageID = this.DialogService.ShowDialog($"Erstellen von {pms.Count} Faktoren (dieser Vorgang kann sehr lange dauern)",
                            false).ID;

                        // The CSV text is built here, inside the background delegate; the file
                        // dialog runs later in the result delegate.
                        return Tuple.Create(CreateCsvExport(pms),
                            pms.Count);
                    },
                result =>
                {
                    var output = result.Item1;

                    // An empty selection or a result without zones yields an empty string and
                    // leads to the "keine Exportdaten" message.
                    if (!string.IsNullOrWhiteSpace(output))
                    {
                        // The month is padded to two digits in the suggested name, so month 3
                        // becomes "-03.csv".
                        var dialog = new SaveFileDialog
                        {
                            FileName = $"faktorenliste-export-{year}-{month:D2}.csv",
                            Filter = "CSV|*.csv",
                            FilterIndex = 0,
                            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                            OverwritePrompt = true,
                            Title = "Bitte wählen Sie einen Speicherort für die Exportdatei",
                            DefaultExt = ".csv",
                            CheckPathExists = true
                        };

                        if (dialog.ShowDialog() == true)
                        {
                            try
                            {
                                // The file is written as UTF-8, overwriting an existing file once
                                // the dialog's overwrite prompt has been accepted.
                                File.WriteAllText(dialog.FileName,
                                    output,
                                    Encoding.UTF8);
                            }
                            catch (Exception e)
                            {
                                this.Logger.LogError(e, "[FactorListViewVM] Could not save file");
                                MessageBox.Show($"Fehler beim speichern: \r\n\r\n{e}");
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("keine Exportdaten");
                    }

                    // The "Erstellen" dialog opened in the background delegate is closed here,
                    // whether the user saved, cancelled or got an error.
                    this.DialogService.HideDialog(this.LastMessageID);

                    if (this.ProcessMessageID.HasValue)
                    {
                        this.DialogService.HideDialog(this.ProcessMessageID.Value);
                    }
                });
        }

        /// <summary>
        /// The CSV lines of the factor export, one per page model.
        /// </summary>
        public static string CreateCsvExport(List<EmployeeFactors> pms)
        {
            // Each entry in pms produces one line with the fields Number, DefaultCostUnit, seven
            // day sums from Monday to Sunday, TotalWeekWorkDays and TotalWeekWorkTime, separated
            // by semicolons.
            var sb = new StringBuilder();

            foreach (var pm in pms)
            {
                // All seven days start at 0, so a day with no rule still prints as 0.00.
                var dict = new Dictionary<DayOfWeek, double>
                {
                    { DayOfWeek.Monday, 0 },
                    { DayOfWeek.Tuesday, 0 },
                    { DayOfWeek.Wednesday, 0 },
                    { DayOfWeek.Thursday, 0 },
                    { DayOfWeek.Friday, 0 },
                    { DayOfWeek.Saturday, 0 },
                    { DayOfWeek.Sunday, 0 }
                };
                foreach (var zone in pm.EmployeeZones)
                {
                    foreach (KeyValuePair<DayOfWeek, string> zoneWeekRule in zone.WeekRules)
                    {
                        // The "h" suffix is stripped and the rest is parsed with the current
                        // culture. A null value or unparsable text counts as 0.0.
                        var weeklyMinutes = double.TryParse(zoneWeekRule.Value?.Replace("h",
                            string.Empty), out var minutes)
                            ? minutes
                            : 0.0;
                        // Converts a per-rule hours value into a weekly share: a
                        // two-weekly rule counts half, a monthly rule is spread over
                        // 4.35 weeks. Example: "8h" monthly gives 8 / 4.35 = 1.84;
                        // "8h" every two weeks gives 4.00; a weekly "8h" stays 8.00.
                        switch (zone.RuleTypeFactor)
                        {
                            case RuleTypeFactor.TwoWeeksOdd:
                            case RuleTypeFactor.TwoWeeksEven:
                                {
                                    weeklyMinutes = Math.Round(weeklyMinutes / 2,
                                        2,
                                        MidpointRounding.AwayFromZero);
                                    break;
                                }
                            case RuleTypeFactor.OnceInMonth:
                                {
                                    weeklyMinutes = Math.Round(weeklyMinutes / 4.35, 2, MidpointRounding.AwayFromZero);
                                    break;
                                }
                        }

                        // Only positive amounts are added. For example, a weekly zone with Monday
                        // "4h" and a two-weekly zone with Monday "3h" give 4 + 1.5, printed as
                        // 5.50 with the current culture's decimal separator.
                        if (weeklyMinutes > 0)
                        {
                            dict[zoneWeekRule.Key] += weeklyMinutes;
                        }
                    }
                }

                // F2 and the other numbers are formatted with the current culture, so the decimal
                // separator follows the machine's settings while ';' stays the field separator.
                sb.AppendLine($"{pm.Number};{pm.DefaultCostUnit};{(dict.TryGetValue(DayOfWeek.Monday, out var _monday) ? _monday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Tuesday, out var _tuesday) ? _tuesday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Wednesday, out var _wednesday) ? _wednesday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Thursday, out var _thursday) ? _thursday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Friday, out var _friday) ? _friday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Saturday, out var _saturday) ? _saturday.ToString("F2") : "-")};{(dict.TryGetValue(DayOfWeek.Sunday, out var _sunday) ? _sunday.ToString("F2") : "-")};{pm.TotalWeekWorkDays};{pm.TotalWeekWorkTime}");
            }

            return sb.ToString();
        }

        private void Initialize()
        {
            // Selection mirroring is wired before anything can add items to SelectedEmployees.
            this.SelectedEmployees.CollectionChanged += this.OnSelectedEmployeesCollectionChanged;

            this.WorkingEmployees = new List<IWorkingEmployee>();

            this.KeepAlive = false;
            this.PrintSelectionCommand = new DelegateCommand(this.PrintSelection);
            this.ExportSelectionCommand = new DelegateCommand(this.ExportSelection);
            this.SaveCommand = new DelegateCommand(this.Save, this.CanSave);
            this.OpenCommand = new DelegateCommand(this.Open, this.CanOpen);

            this.MonthSelectorVM = new MonthSelectorVM();
            this.MonthSelectorVM.MonthChanged += this.MonthSelectorVM_MonthChanged;
            this.MonthSelectorVM.YearChanged += this.MonthSelectorVM_YearChanged;

            this.CurrentUser = this.StatusService.CurrentUser;
            // The user's access type ID is cast directly to UserAccessLevel, so its numbers must
            // match the enum's values.
            this.UserAccessLevel = (UserAccessLevel)this.CurrentUser.TY_U_UserAccessTypeID;

            this.IsAdmin = this.UserAccessLevel == UserAccessLevel.Admin
                           || this.UserAccessLevel == UserAccessLevel.CentralUser;

            // Setting the property instead of the field calls OnPdfFileChanged, which needs
            // SaveCommand and OpenCommand to exist; they are created above for this reason.
            PdfFile = null;

            // Runs once the data service is ready: it refreshes the repository, fetches the
            // scheduling lookups for the current user, and only then builds the manager selector
            // and the first employee list.
            this.DataService.ContinueInitialized(ds => this.DataService.DataRepository.Refresh(() =>
            {
                this.DataService.SchedulingRepository.GetSchedulingLookups(this.CurrentUser, result =>
                {
                    this.SchedulingLookups = result;
                    this.DevisionManagerSelectorVM = new DevisionManagerSelectorVM(this.DataService.DataRepository, this.SchedulingLookups);
                    this.DevisionManagerSelectorVM.SelectedDevisionManagerChanged += this.DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
                    this.LoadAssignableEmployees(this.ReloadEmployees);
                    // This is set right after the load is started. If the repository answers
                    // asynchronously, the first list appears afterwards.
                    this.IsInitialized = true;
                });
            }));
        }

        private void LoadAssignableEmployees(Action? completedAction)
        {
            // Year 0 or a missing month counts as no selection: the working employees are cleared
            // and the callback still runs, so the list is rebuilt empty.
            if (this.MonthSelectorVM.SelectedYear != 0 && this.MonthSelectorVM.SelectedMonth != null)
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonth(
                    this.MonthSelectorVM.SelectedYear,
                    this.MonthSelectorVM.SelectedMonth.Month,
                    result =>
                    {
                        this.WorkingEmployees = result;
                        completedAction?.Invoke();
                    });
            }
            else
            {
                this.WorkingEmployees.Clear();
                completedAction?.Invoke();
            }
        }

        private void OnPrintEmptyEmployeesChanged()
        {
            if (this.IsInitialized)
            {
                // Same reload path as a month or year change.
                LoadAssignableEmployees(this.ReloadEmployees);
            }
        }

        private void Open()
        {
            // Explorer.OpenFile reports failure as false, and the user is told to save the file
            // first.
            if (!Explorer.OpenFile(this.PdfFile))
            {
                MessageBox.Show(
                    "Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
            }
        }

        private void PrintSelection()
        {
            // The previous PDF path is cleared, so Save and Open stay disabled until the new file
            // is set by the result delegate.
            this.CleanPdf();
            var month = this.MonthSelectorVM.SelectedMonth!.Month;
            var year = this.MonthSelectorVM.SelectedYear;

            TaskHelper.ExecuteAsync(() =>
                {
                    this.LastMessageID = this.DialogService.ShowDialog("Laden der Arbeitnehmerdaten (dieser Vorgang kann länger dauern)",
                        false).ID;

                    var result = new List<PrintTask>();
                    var employees = this.Employees.Where(x => x.IsSelected).ToList();
                    var step = TaskHelper.MaximumParallelQueryTasks;

                    for (var i = 0; i < employees.Count; i += step)
                    {
                        var tasks = employees.Skip(i)
                            .Take(step)
                            .ToList()
                            .Select(x => PrintTask.Run(year,
                                month, x.Employee))
                            .ToList();

                        Task.WaitAll(tasks.Cast<Task>().ToArray());

                        foreach (var t in tasks)
                        {
                            if (t.Result != null)
                            {
                                result.Add(t.Result);
                            }
                        }
                    }

                    this.DialogService.HideDialog(this.LastMessageID);
                    var pms = result.Where(x => x.ResultPageModels.Any(y => y.EmployeeZones.Any()))
                        .OrderBy(x => x.Employee.EmployeeNumber)
                        .ThenBy(x => x.Employee.LastName)
                        .ThenBy(x => x.Employee.FirstName)
                        .SelectMany(x => x.ResultPageModels)
                        .ToList();

                    this.LastMessageID = this.DialogService.ShowDialog($"Erstellen von {pms.Count} Seiten (dieser Vorgang kann sehr lange dauern)",
                        false).ID;

                    // A new renderer is used for each run. The progress handler is attached only
                    // for the duration of Render, so later runs get no events from this instance.
                    var renderer = new PdfRenderer();
                    renderer.RenderProcessChanged += this.renderer_RenderProcessChanged;
                    var filename = renderer.Render(this.MonthSelectorVM!.SelectedYear,
                        this.MonthSelectorVM.SelectedMonth!.Month,
                        pms);
                    // Detached after Render returns. If Render throws, this line is skipped.
                    renderer.RenderProcessChanged -= this.renderer_RenderProcessChanged;

                    return Tuple.Create(filename, pms.Count);
                },
                result =>
                {
                    this.PagesCount = result.Item2;
                    // Setting PdfFile re-evaluates Save and Open, which become available if the
                    // rendered file exists.
                    this.PdfFile = result.Item1;

                    this.DialogService.HideDialog(this.LastMessageID);

                    if (this.ProcessMessageID.HasValue)
                    {
                        this.DialogService.HideDialog(this.ProcessMessageID.Value);
                    }
                });
        }

        private void ReloadEmployees()
        {
            // The selector returns employee IDs taken from WorkingEmployees; the list is cleared
            // only after this call returns.
            var set = this.DevisionManagerSelectorVM.GetFilteredEmployees(this.WorkingEmployees);
            this.Employees.Clear();

            // IDs missing from the repository's E_Employees dictionary are skipped instead of
            // causing a lookup failure.
            foreach (var id in set.Where(x => this.DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                var employee = this.DataService.DataRepository.E_Employees[id];

                // Only employees valid in the selected year and month are shown; SelectedMonth
                // must be set here, as the null-forgiving operator assumes.
                if (employee.IsEmployeeValidInMonth(this.MonthSelectorVM.SelectedYear, this.MonthSelectorVM.SelectedMonth!.Month))
                {
                    this.Employees.Add(new EmployeeItem(this, employee));
                }
            }
        }

        private void Save()
        {
            // Saving requires an existing rendered file and a selected month; otherwise the
            // command does nothing.
            if (this.PdfFile is { } pdfFile && File.Exists(pdfFile) && this.MonthSelectorVM.SelectedMonth != null)
            {
                var file = new FileInfo(pdfFile);

                var dialog = new SaveFileDialog
                {
                    FileName = file.Name,
                    Filter = "PDF Datei|*.pdf",
                    FilterIndex = 0,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    OverwritePrompt = true,
                    Title = "Bitte wählen Sie einen Speicherort für die Abrechnung",
                    DefaultExt = ".pdf",
                    CheckPathExists = true
                };

                if (dialog.ShowDialog() == true)
                {
                    try
                    {
                        // The rendered file is copied to the chosen path and replaces any existing
                        // file there; the temporary file stays where it was.
                        file.CopyTo(dialog.FileName,
                            true);
                    }
                    catch (Exception e)
                    {
                        this.Logger.LogError(e, "[FactorListViewVM] Could not save file");
                        MessageBox.Show($"Fehler beim speichern: \r\n\r\n{e}");
                    }
                }
            }
        }

        private void ReloadData(IDataService ds)
        {
            // Repeats the refresh and lookup chain from Initialize without waiting for
            // ContinueInitialized. A new selector instance replaces the current one, and the list
            // is rebuilt from it.
            this.DataService.DataRepository.Refresh(() =>
            {
                this.DataService.SchedulingRepository.GetSchedulingLookups(this.CurrentUser, result =>
                {
                    this.SchedulingLookups = result;
                    this.DevisionManagerSelectorVM = new DevisionManagerSelectorVM(this.DataService.DataRepository, this.SchedulingLookups);
                    this.DevisionManagerSelectorVM.SelectedDevisionManagerChanged += this.DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
                    this.LoadAssignableEmployees(this.ReloadEmployees);
                    this.IsInitialized = true;
                });
            });
        }

        #endregion
    }
}
