/*
 * Lets the user pick a month, year and division-manager filter, lists the employees working in
 * that period, and renders the selected ones into one PDF that can be opened or saved. Setup is a
 * chain of callbacks: wait for the data service, refresh the repository, load the scheduling
 * lookups, build the division-manager selector, then load the employees. Every rebuild of the list
 * goes through LoadAssignableEmployees and then ReloadEmployees. Printing runs as background work
 * and reports render progress through RenderProcess, which drives loading dialogs. The resulting
 * path lands in PdfFile, which refreshes the Save and Open commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Effects;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours
{
    [RegisterDependency]
    public class YearOverviewWeekHoursViewVM : NavigationAwareViewModel
    {
        /// <summary>
        /// The services are assigned before Initialize because Initialize reads StatusService and
        /// DataService straight away.
        /// </summary>
        public YearOverviewWeekHoursViewVM(IDataService dataService, INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator, ILoadingDialogService dialogService) : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            DialogService = dialogService;
            Initialize();
        }

        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private int _pagesCount;
        private string _pdfFile;
        private bool _printEmptyEmployees;
        /// <summary>
        /// Values below 100 are percentages; OnRenderProcessChanged treats 101 and 102 as stage
        /// markers.
        /// </summary>
        private double _renderProcess;
        public ObservableCollection<EmployeeItem> Employees { get; } = new ObservableCollection<EmployeeItem>();
        /// <summary>
        /// Changes to this collection are mirrored onto EmployeeItem.IsSelected. PrintSelection
        /// reads those flags from Employees, not this collection.
        /// </summary>
        public ObservableCollection<EmployeeItem> SelectedEmployees { get; } = new ObservableCollection<EmployeeItem>();

        public U_Users CurrentUser { get; set; }
        public IDataService DataService { get; }
        public DevisionManagerSelectorVM DevisionManagerSelectorVM
        {
            get { return _devisionManagerSelectorVM; }
            set
            {
                _devisionManagerSelectorVM = value;
                RaisePropertyChanged(nameof(DevisionManagerSelectorVM));
            }
        }
        public ILoadingDialogService DialogService { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsInitialized { get; set; }
        /// <summary>
        /// Holds whichever PrintSelection dialog is currently open; the loading dialog and the
        /// page-creation dialog reuse it in turn.
        /// </summary>
        public Guid LastMessageID { get; set; }
        public MonthSelectorVM MonthSelectorVM { get; private set; }
        public DelegateCommand OpenCommand { get; set; }
        public int PagesCount
        {
            get { return _pagesCount; }
            set
            {
                _pagesCount = value;
                RaisePropertyChanged(nameof(PagesCount));
            }
        }
        public string PdfFile
        {
            get { return _pdfFile; }
            set
            {
                _pdfFile = value;
                OnPdfFileChanged();
                RaisePropertyChanged(nameof(PdfFile));
            }
        }

        public bool PrintEmptyEmployees
        {
            get { return _printEmptyEmployees; }
            set
            {
                _printEmptyEmployees = value;
                OnPrintEmptyEmployeesChanged();
                RaisePropertyChanged(nameof(PrintEmptyEmployees));
            }
        }
        public DelegateCommand PrintSelectionCommand { get; private set; }
        /// <summary>
        /// Holds the render-progress dialog, which is replaced on every progress update.
        /// </summary>
        public Guid? ProcessMessageID { get; set; }
        public double RenderProcess
        {
            get { return _renderProcess; }
            set
            {
                _renderProcess = value;
                OnRenderProcessChanged();
                RaisePropertyChanged(nameof(RenderProcess));
            }
        }
        public DelegateCommand SaveCommand { get; set; }
        public ISchedulingLookupsDataResult SchedulingLookups { get; private set; }
        public INavigationStatusService StatusService { get; }

        public UserAccessLevel UserAccessLevel { get; set; }

        /// <summary>
        /// Replaced by the repository result, or cleared when no month or year is selected.
        /// </summary>
        public IList<IWorkingEmployee> WorkingEmployees { get; set; }
        /// <summary>
        /// Only re-filters the WorkingEmployees already loaded, because the month has not changed
        /// and no repository query is needed.
        /// </summary>
        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
        {
            ReloadEmployees();
        }
        private void MonthSelectorVM_MonthChanged(MonthItem newMonth)
        {
            // Before initialization finishes, DevisionManagerSelectorVM can still be null and
            // ReloadEmployees would dereference it; the setup chain does its own first load.
            if (IsInitialized)
            {
                LoadAssignableEmployees(() => ReloadEmployees());
            }
        }
        private void MonthSelectorVM_YearChanged(short newYear)
        {
            if (IsInitialized)
            {
                LoadAssignableEmployees(() => ReloadEmployees());
            }
        }
        /// <summary>
        /// Keeps each item's IsSelected flag in step with its membership in SelectedEmployees.
        /// </summary>
        private void OnSelectedEmployeesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.OfType<EmployeeItem>())
                    {
                        item.IsSelected = true;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.OfType<EmployeeItem>())
                    {
                        item.IsSelected = false;
                    }
                    break;
                // A Reset carries no OldItems, so every item in Employees is unflagged instead.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    foreach (var item in Employees)
                    {
                        item.IsSelected = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The renderer reports progress from inside the background work started by PrintSelection,
        /// so the value is applied through TaskHelper.ExecuteSync.
        /// </summary>
        private void renderer_RenderProcessChanged(double process)
        {
            TaskHelper.ExecuteSync(() =>
            {
                RenderProcess = process;
            });
        }
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clearing PdfFile here means a stale PDF is not offered the next time the view is
            // shown; KeepAlive is false.
            CleanPdf();
        }

        /// <summary>
        /// Save and Open check whether the file exists, so they must be re-evaluated whenever the
        /// path changes.
        /// </summary>
        protected virtual void OnPdfFileChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        }

        protected virtual void OnRenderProcessChanged()
        {
            // Each update first closes the previous progress dialog, so at most one progress
            // dialog is visible at a time.
            if (ProcessMessageID != null)
            {
                DialogService.HideDialog(ProcessMessageID.Value);
            }
            // For example, 37.25 shows "Erstellen der Seiten 37.3%" because F1 rounds to one
            // decimal. A value of 0.5 truncates to 0 and shows nothing, and exactly 100 also shows
            // nothing.
            if (RenderProcess < 100 && (int)RenderProcess != 0)
            {
                var message = DialogService.ShowDialog($"Erstellen der Seiten {RenderProcess:F1}%");
                ProcessMessageID = message.ID;
            }
            // The cast truncates, so any value from 101 up to but not including 102 shows the
            // writing stage.
            if ((int)RenderProcess == 101)
            {
                var message = DialogService.ShowDialog($"Schreiben der Seiten");
                ProcessMessageID = message.ID;
            }
            if ((int)RenderProcess == 102)
            {
                var message = DialogService.ShowDialog($"Schreiben erfolgreich, PDF Dokument wird geladen!");
                ProcessMessageID = message.ID;

            }
        }
        /// <summary>
        /// Re-evaluated only when PdfFile changes, through OnPdfFileChanged.
        /// </summary>
        private bool CanOpen()
        {
            return PdfFile != null && File.Exists(PdfFile);
        }

        private bool CanSave()
        {
            return PdfFile != null && File.Exists(PdfFile);
        }

        private void CleanPdf()
        {
            PdfFile = null;
        }
        private void Initialize()
        {
            SelectedEmployees.CollectionChanged += OnSelectedEmployeesCollectionChanged;
            // Starts as an empty mutable list so the Clear in LoadAssignableEmployees works before
            // any repository result arrives.
            WorkingEmployees = [];
            KeepAlive = false;
            PrintSelectionCommand = new DelegateCommand(() => PrintSelection());
            SaveCommand = new DelegateCommand(() => Save(), () => CanSave());
            OpenCommand = new DelegateCommand(() => Open(), () => CanOpen());
            MonthSelectorVM = new MonthSelectorVM();
            MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
            MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;

            CurrentUser = StatusService.CurrentUser;
            // Admins and central users count as admin.
            UserAccessLevel = (UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;
            IsAdmin = UserAccessLevel == UserAccessLevel.Admin || UserAccessLevel == UserAccessLevel.CentralUser;
            
            // The selector needs the lookups, so it can only be created inside the innermost
            // callback, after the repository refresh.
            DataService.ContinueInitialized(ds =>
            {
                DataService.DataRepository.Refresh(() =>
                {
                    DataService.SchedulingRepository.GetSchedulingLookups(CurrentUser, (result) =>
                    {
                        SchedulingLookups = result;
                        DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);
                        DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;

                        LoadAssignableEmployees(() => ReloadEmployees());
                        // Set only after the first load has been started, so month, year and
                        // print-empty handlers stay inactive until the selector exists.
                        IsInitialized = true;
                    });
                });
            });
        }

        private void LoadAssignableEmployees(System.Action completedAction)
        {
            // With no year (0) or no month, the list is cleared and the callback runs at once.
            // Otherwise it runs when the month query returns. A null callback is allowed.
            if (MonthSelectorVM.SelectedYear == 0 || MonthSelectorVM.SelectedMonth == null)
            {
                WorkingEmployees.Clear();
                completedAction?.Invoke();
            }
            else
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, (result) =>
                {
                    WorkingEmployees = result;
                    completedAction?.Invoke();
                });
            }
        }

        private void OnPrintEmptyEmployeesChanged()
        {
            // PrintEmptyEmployees is also read by PrintSelection when it decides which pages to
            // keep.
            if (IsInitialized)
            {
                LoadAssignableEmployees(() => ReloadEmployees());
            }
        }

        private void Open()
        {
            // When the OS cannot open the file, the user is told to save it first with "Save as"
            // and open the saved copy.
            if (!Explorer.OpenFile(PdfFile))
            {
                MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
            }
        }

        private void PrintSelection()
        {
            CleanPdf();
            // Month and year are captured before the background work starts, so later selector
            // changes do not affect this print run.
            var month = MonthSelectorVM.SelectedMonth.Month;
            var year = MonthSelectorVM.SelectedYear;
            TaskHelper.ExecuteAsync<Tuple<string, int>>(() =>
            {
                var message = DialogService.ShowDialog("Laden der Arbeitnehmerdaten (dieser Vorgang kann länger dauern)");
                LastMessageID = message.ID;

                var printTasks = new List<PrintTask>();
                var employees = Employees.Where(x => x.IsSelected).ToList();
                // Employees are processed in batches of this size, and each batch is awaited
                // before the next one starts. For example, with 4 and 10 selected employees, the
                // batches are 4, 4 and 2.
                int threadcount = TaskHelper.MaximumParallelQueryTasks;
                for (int i = 0; i < employees.Count; i += threadcount)
                {
                    var tasks = employees.Skip(i).Take(threadcount).ToList().Select(x => PrintTask.Run(year, month, x.Employee)).ToList();
                    Task.WaitAll(tasks.Cast<Task>().ToArray());
                    foreach (var task in tasks)
                    {
                        // Employees whose task returns null contribute no pages.
                        if (task.Result != null)
                        {
                            printTasks.Add(task.Result);
                        }
                    }
                }
                DialogService.HideDialog(LastMessageID);

                // Unless empty employees are printed, an employee's pages are kept only if at least
                // one of them has zones. All pages of that employee are then kept, including the empty ones.
                var employeeFactors = printTasks.Where(x => PrintEmptyEmployees || x.ResultPageModels.Any(y => y.EmployeeZones.Any())).SelectMany(x => x.ResultPageModels).ToList();
                // The count is of page models, not employees; it becomes PagesCount.
                message = DialogService.ShowDialog($"Erstellen von {employeeFactors.Count} Seiten (dieser Vorgang kann sehr lange dauern)");
                LastMessageID = message.ID;
                PdfRenderer renderer = new PdfRenderer();
                // The handler is attached only for the duration of Render and detached right after
                // it returns.
                renderer.RenderProcessChanged += renderer_RenderProcessChanged;
                var resultPath = renderer.Render(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, employeeFactors);
                renderer.RenderProcessChanged -= renderer_RenderProcessChanged;
                return Tuple.Create(resultPath, employeeFactors.Count);

            }, (result) =>
            {
                PagesCount = result.Item2;
                PdfFile = result.Item1;
                DialogService.HideDialog(LastMessageID);
                if (ProcessMessageID != null)
                {
                    DialogService.HideDialog(ProcessMessageID.Value);
                }
            });
        }

        private void ReloadEmployees()
        {
            // The IDs filtered by the division manager are skipped when missing from E_Employees.
            // Otherwise they are kept only if the employee is valid in the selected month.
            var filteredEmployees = DevisionManagerSelectorVM.GetFilteredEmployees(WorkingEmployees);
            Employees.Clear();
            foreach (var employeeID in filteredEmployees.Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                var employee = DataService.DataRepository.E_Employees[employeeID];
                if (employee.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                {
                    // Fresh items are built on every reload, so earlier EmployeeItem instances are
                    // dropped.
                    Employees.Add(new EmployeeItem(this, employee));
                }
            }
        }

        private void Save()
        {
            // Repeats the CanSave check and also requires a selected month.
            if (PdfFile != null && File.Exists(PdfFile) && MonthSelectorVM.SelectedMonth != null)
            {
                var pdfFile = new FileInfo(PdfFile);
                var dlg = new SaveFileDialog()
                {
                    FileName = pdfFile.Name,
                    Filter = "PDF Datei|*.pdf",
                    FilterIndex = 0,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    OverwritePrompt = true,
                    Title = "Bitte wählen Sie einen Speicherort für die Abrechnung",
                    DefaultExt = ".pdf",
                    CheckPathExists = true,
                };
                if (dlg.ShowDialog() == true)
                {
                    try
                    {
                        // Overwriting is enabled because the dialog has already asked the user to
                        // confirm replacing an existing file.
                        pdfFile.CopyTo(dlg.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy is logged, and the full exception text is shown to the
                        // user.
                        Logger.LogError(ex, "YearOverviewWeekHoursViewVM] Could not save file");
                        MessageBox.Show("Fehler beim speichern: \r\n\r\n" + ex);
                    }
                }
            }
        }
    }
}
