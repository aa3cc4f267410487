/*
 * Drives the customs list screen: it builds a list of employees working in the chosen month,
 * filtered by the selected division manager, lets the user mark employees, and renders their
 * customs lists into one PDF file that can be saved or opened. Construction calls Initialize,
 * which wires commands and selector events and starts an asynchronous chain of repository refresh,
 * lookup loading and employee loading that ends by setting IsInitialized. PrintSelection does the
 * heavy work on a background task. Renderer progress feeds RenderProcess, whose setter swaps
 * loading dialogs, and the finished path goes into PdfFile, whose setter refreshes the Save and
 * Open commands.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using UserAccessLevel = SOLVONEX.SharedLibrary.GlobalEnums.UserAccessLevel;

namespace SOLVONEX.UI.Views.Modules.CustomsList
{
    [RegisterDependency]
    public class CustomsListViewVM : NavigationAwareViewModel
    {
        /// <summary>
        /// When true, PrintSelection drops pages without intersections and passes the flag on to
        /// the renderer.
        /// </summary>
        private bool _checkConflicts;
        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private int _pagesCount;
        private string _pdfFile;
        /// <summary>
        /// Values between 0 and 100 are a percentage of pages built; 101 and 102 select the writing
        /// and loading messages in OnRenderProcessChanged.
        /// </summary>
        private double _renderProcess;

        /// <summary>
        /// Rebuilt by ReloadEmployees; the IsSelected flags on these items are what PrintSelection
        /// reads to choose whom to print.
        /// </summary>
        public ObservableCollection<EmployeeItem> Employees { get; } = new ObservableCollection<EmployeeItem>();

        /// <summary>
        /// Adding or removing items here sets IsSelected on them through
        /// OnSelectedEmployeesCollectionChanged; printing reads the flags on Employees, not this
        /// collection.
        /// </summary>
        public ObservableCollection<EmployeeItem> SelectedEmployees { get; } = new ObservableCollection<EmployeeItem>();

        public CustomsListViewVM(
            IDataService dataService,
            INavigationStatusService statusService,
            ILogger logger,
            IEventAggregator aggregator,
            ILoadingDialogService dialogService,
            IConfigService configService) : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            DialogService = dialogService;
            ConfigService = configService;

            // Initialize reads StatusService and DataService, so it must run after they are
            // assigned above.
            Initialize();
        }

        public bool CheckConflicts
        {
            get
            {
                return _checkConflicts;
            }

            set
            {
                _checkConflicts = value;
                RaisePropertyChanged(nameof(CheckConflicts));
            }
        }

        public IConfigService ConfigService { get; set; }

        public U_Users CurrentUser { get; set; }

        /// <summary>
        /// Gets the available database functions.
        /// </summary>
        public IDataService DataService { get; }

        // DevisionManager ViewModel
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

        /// <summary>
        /// The dialog service for showing message dialogs.
        /// </summary>
        public ILoadingDialogService DialogService { get; set; }

        /// <summary>
        /// Gets or sets if the current user is an administrator or power user.
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Gets or sets if the initializing is complete.
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Holds the id of the loading dialog currently shown by PrintSelection; it is reused for
        /// two dialogs in turn and hidden in the completion callback.
        /// </summary>
        public Guid LastMessageID { get; set; }

        /// <summary>
        /// Gets or sets the selector model for the governing period.
        /// </summary>
        public MonthSelectorVM MonthSelectorVM { get; private set; }

        /// <summary>
        /// Gets or sets the command for opening the generated PDF file.
        /// </summary>
        public DelegateCommand OpenCommand { get; set; }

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

        /// <summary>
        /// Gets or sets the generated PDF file.
        /// </summary>
        public string PdfFile
        {
            get
            {
                return _pdfFile;
            }

            set
            {
                _pdfFile = value;
                OnPdfFileChanged();
                RaisePropertyChanged(nameof(PdfFile));
            }
        }

        /// <summary>
        /// Gets or sets the command for printing the customs lists of the selected employees.
        /// </summary>
        public DelegateCommand PrintSelectionCommand { get; private set; }

        /// <summary>
        /// Gets or sets the message id used for the render process dialog.
        /// </summary>
        public Guid? ProcessMessageID { get; set; }

        /// <summary>
        /// Gets or sets the process of the rendering process. Ranges from 0 to 100.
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
        /// Gets or sets the command for saving the generated PDF file.
        /// </summary>
        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// Stays null until the lookup callback in Initialize has run.
        /// </summary>
        public ISchedulingLookupsDataResult SchedulingLookups { get; private set; }

        /// <summary>
        /// The navigation service for querying the current user.
        /// </summary>
        public INavigationStatusService StatusService { get; }

        /// <summary>
        /// Gets or sets the access level of the current user.
        /// </summary>
        public UserAccessLevel UserAccessLevel { get; set; }

        /// <summary>
        /// Starts as an empty list; LoadAssignableEmployees replaces it with the month's result or
        /// clears it when no month is selected.
        /// </summary>
        public IList<IWorkingEmployee> WorkingEmployees { get; set; }

        /// <summary>
        /// A division manager change rebuilds Employees from the WorkingEmployees already loaded,
        /// without querying the repository again.
        /// </summary>
        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selecteddevisionmanager)
        {
            ReloadEmployees();
        }

        /// <summary>
        /// Changes before initialization are ignored, because ReloadEmployees uses
        /// DevisionManagerSelectorVM, which is only created in the lookup callback of Initialize.
        /// </summary>
        private void MonthSelectorVM_MonthChanged(MonthItem newMonth)
        {
            if (IsInitialized == true)
            {
                LoadAssignableEmployees(ReloadEmployees);
            }
        }

        private void MonthSelectorVM_YearChanged(short newYear)
        {
            if (IsInitialized == true)
            {
                LoadAssignableEmployees(ReloadEmployees);
            }
        }

        /// <summary>
        /// Mirrors SelectedEmployees onto EmployeeItem.IsSelected. A Reset carries no OldItems, so
        /// every item in Employees is unflagged instead. Replace and Move leave the flags
        /// unchanged.
        /// </summary>
        private void OnSelectedEmployeesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.OfType<EmployeeItem>())
                    {
                        item.IsSelected = true;
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.OfType<EmployeeItem>())
                    {
                        item.IsSelected = false;
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    foreach (var item in Employees)
                    {
                        item.IsSelected = false;
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// Progress arrives from inside the background task of PrintSelection; the assignment goes
        /// through TaskHelper.ExecuteSync because the setter drives the dialog service.
        /// </summary>
        private void renderer_RenderProcessChanged(double process)
        {
            TaskHelper.ExecuteSync(() =>
            {
                RenderProcess = process;
            });
        }

        /// <summary>
        /// Setting PdfFile to null also re-queries Save and Open, so both commands turn off once
        /// the view is left.
        /// </summary>
        public override void OnNavigatedFrom(Prism.Navigation.Regions.NavigationContext navigationContext)
        {
            // Remove the stored pdf when navigating away
            CleanPdf();
        }

        /// <summary>
        /// CanSave and CanOpen check File.Exists only when the commands are re-queried, so every
        /// path change must raise this.
        /// </summary>
        protected virtual void OnPdfFileChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Each change hides the previous progress dialog and shows at most one new one. For
        /// example, 37.54 shows "37.5%", while 0 and exactly 100 show nothing. Any value from 101
        /// up to 102 shows the writing message because of the int cast, and 102 shows the loading
        /// message.
        /// </summary>
        protected virtual void OnRenderProcessChanged()
        {
            if (ProcessMessageID != null)
            {
                DialogService.HideDialog((Guid)ProcessMessageID);
            }

            if (RenderProcess < 100.0 && (int)RenderProcess != 0)
            {
                ProcessMessageID = DialogService.ShowDialog($"Erstellen der Seiten {RenderProcess:F1}%").ID;
            }

            if ((int)RenderProcess == 101)
            {
                ProcessMessageID = DialogService.ShowDialog("Schreiben der Seiten").ID;
            }

            if ((int)RenderProcess == 102)
            {
                ProcessMessageID = DialogService.ShowDialog("Schreiben erfolgreich, PDF Dokument wird geladen!").ID;
            }
        }

        private bool CanOpen()
        {
            return PdfFile != null && File.Exists(PdfFile);
        }

        private bool CanSave()
        {
            return PdfFile != null && File.Exists(PdfFile);
        }

        /// <summary>
        /// Clears the pdf file.
        /// </summary>
        private void CleanPdf()
        {
            PdfFile = null;
        }

        /// <summary>
        /// The commands are created before anything can set PdfFile, because its setter calls
        /// RaiseCanExecuteChanged on them. IsAdmin is true for the Admin and CentralUser access
        /// levels only.
        /// </summary>
        private void Initialize()
        {
            SelectedEmployees.CollectionChanged += OnSelectedEmployeesCollectionChanged;
            WorkingEmployees = new List<IWorkingEmployee>() { };

            KeepAlive = false;
            PrintSelectionCommand = new DelegateCommand(PrintSelection);
            SaveCommand = new DelegateCommand(Save, CanSave);
            OpenCommand = new DelegateCommand(Open, CanOpen);
            MonthSelectorVM = new MonthSelectorVM();
            MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
            MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;
            CurrentUser = StatusService.CurrentUser;
            UserAccessLevel = (UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;
            IsAdmin = UserAccessLevel == UserAccessLevel.Admin || UserAccessLevel == UserAccessLevel.CentralUser;
            
            // Initialize repositories so that the repository classes are ready to use
            DataService.ContinueInitialized((IDataService ds) =>
            {
                // The callbacks run in order: repository refresh, then lookups for the current
                // user, then creation of the division manager selector. Only after that does
                // IsInitialized turn true and let month and year changes reload employees.
                DataService.DataRepository.Refresh(() =>
                {
                    DataService.SchedulingRepository.GetSchedulingLookups(CurrentUser, (ISchedulingLookupsDataResult result) =>
                    {
                        SchedulingLookups = result;
                        DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);
                        DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
                        // IsInitialized is set right after this call is issued, which may be
                        // before the employee query has returned.
                        LoadAssignableEmployees(ReloadEmployees);
                        IsInitialized = true;
                    });
                });
            });
        }

        /// <summary>
        /// Fetches the employees working in the selected year and month, then runs completedAction.
        /// Without a year or month it empties the list and still runs the callback, so the employee
        /// list ends up empty.
        /// </summary>
        private void LoadAssignableEmployees(Action completedAction)
        {
            if (MonthSelectorVM.SelectedYear != 0 && MonthSelectorVM.SelectedMonth != null)
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, (result) =>
                {
                    WorkingEmployees = result;
                    completedAction?.Invoke();
                });
            }
            else
            {
                WorkingEmployees.Clear();
                completedAction?.Invoke();
            }
        }

        /// <summary>
        /// Shows a hint to use Save first when Explorer.OpenFile reports failure.
        /// </summary>
        private void Open()
        {
            if (!Explorer.OpenFile(PdfFile))
            {
                MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
            }
        }

        /// <summary>
        /// The month and year are read before the background work starts. The first lambda runs
        /// asynchronously and returns the file path and page count, and the second lambda applies
        /// them.
        /// </summary>
        private void PrintSelection()
        {
            CleanPdf();
            var month = MonthSelectorVM.SelectedMonth.Month;
            var year = MonthSelectorVM.SelectedYear;

            TaskHelper.ExecuteAsync(() =>
            {
                LastMessageID =
                    DialogService.ShowDialog(
                        "Laden der Arbeitnehmerdaten (dieser Vorgang kann länger dauern)")
                    .ID;

                // Gatehr all relevant and available data
                List<PrintTask> dr = PrintTask.LoadPrintTasks(Employees.Where(x => x.IsSelected).ToList(),
                    year,
                    month,
                    ConfigService);
                DialogService.HideDialog(LastMessageID);

                // Pages are ordered by employee number, then last name, then first name, and
                // flattened so each employee's pages stay together.
                var models = dr.OrderBy(x => x.Employee.EmployeeNumber)
                    .ThenBy(x => x.Employee.LastName).ThenBy(x => x.Employee.FirstName)
                    .SelectMany(x => x.ResultPageModels).ToList();

                // With conflict checking on, a page stays only if HasIntersections is true. When a
                // division manager is selected, at least one intersecting item's parent object
                // must also be among the manager's filtered objects; a page intersecting only
                // outside objects is removed.
                if (CheckConflicts)
                {
                    var currentDivisionManager = DevisionManagerSelectorVM.SelectedDevisionManager?.DevisionManager?.U_UserID;
                    // The loop runs over a copy because models is shrunk inside it.
                    var changeable = models.ToArray();

                    foreach (var model in changeable)
                    {
                        bool hasChainobject = model.HasIntersections();
                        if (hasChainobject && currentDivisionManager != null)
                        {
                            var assignedDevisionManagerObjects = DevisionManagerSelectorVM.GetFilteredObjects();

                            if (model.IntersectingItems.All(x => assignedDevisionManagerObjects.Contains(x.Parent.C_ObjectID) == false))
                            {
                                hasChainobject = false;
                            }
                        }

                        if (!hasChainobject)
                        {
                            models.Remove(model);
                        }
                    }
                }

                // The count reflects the pages left after conflict filtering.
                LastMessageID =
                    DialogService.ShowDialog(
                        $"Erstellen von {models.Count} Zolllisten (dieser Vorgang kann sehr lange dauern)")
                    .ID;

                var renderer = new PdfRenderer();
                // The progress handler is attached only while Render runs and is detached right
                // after it returns.
                renderer.RenderProcessChanged += renderer_RenderProcessChanged;
                var file = renderer.Render(models, CheckConflicts);
                renderer.RenderProcessChanged -= renderer_RenderProcessChanged;

                return new Tuple<string, int>(file, models.Count);
            },
            (result) =>
            {
                // PagesCount is the number of page models passed to the renderer. Setting PdfFile
                // re-enables Save and Open, and both the loading dialog and any progress dialog
                // are then hidden.
                PagesCount = result.Item2;
                PdfFile = result.Item1;
                DialogService.HideDialog(LastMessageID);
                if (ProcessMessageID != null)
                {
                    DialogService.HideDialog((Guid)ProcessMessageID);
                }
            });
        }

        /// <summary>
        /// Rebuilds Employees from WorkingEmployees filtered by the division manager, keeping
        /// selections by employee id across the rebuild. Ids missing from the repository dictionary
        /// and employees not valid in the selected month are skipped. For example, a selected id 42
        /// that is still present comes back flagged. SelectedEmployees itself is not touched here.
        /// </summary>
        private void ReloadEmployees()
        {

            var worked = DevisionManagerSelectorVM.GetFilteredEmployees(WorkingEmployees);
            var selectedIds = new HashSet<int>(Employees.Where(x => x.IsSelected).Select(x => x.Employee.E_EmployeeID).ToArray());

            Employees.Clear();

            foreach (var employeeID in worked.Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                var emp = DataService.DataRepository.E_Employees[employeeID];
                if (emp.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                {
                    Employees.Add(new EmployeeItem(this, emp, selectedIds.Contains(emp.E_EmployeeID)));
                }
            }
        }

        /// <summary>
        /// Copies the generated PDF to a place the user picks. It does nothing unless the file
        /// exists and a month is selected. Failures are logged and shown to the user.
        /// </summary>
        private void Save()
        {
            if (PdfFile != null && File.Exists(PdfFile) && MonthSelectorVM.SelectedMonth != null)
            {
                FileInfo fileInfo = new FileInfo(PdfFile);
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    FileName = fileInfo.Name,
                    Filter = "PDF Datei|*.pdf",
                    FilterIndex = 0,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    OverwritePrompt = true,
                    Title = "Bitte wählen Sie einen Speicherort für die Abrechnung",
                    DefaultExt = ".pdf",
                    CheckPathExists = true,
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // Overwriting is allowed because the dialog has already asked the user
                        // about an existing file.
                        fileInfo.CopyTo(saveFileDialog.FileName, overwrite: true);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "[EmployeeBillsViewVM] Could not save file");
                        MessageBox.Show("Fehler beim speichern: \r\n\r\n" + e);
                    }
                }
            }
        }
    }
}
