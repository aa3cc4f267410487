/*
 * Drives the object overview: once the data service reports it is initialized, the repository is
 * refreshed, scheduling lookups are fetched for the current user, and a DevisionManagerSelectorVM
 * is built whose selection changes rebuild Objects. Selections in SelectedObjects are pushed onto
 * each item's IsSelected flag, which is what printing reads. Printing runs through
 * TaskHelper.ExecuteAsync: per-object print tasks run in batches, are filtered and ordered, then
 * rendered into one PDF, while renderer progress swaps loading dialogs. The resulting path in
 * PdfFile enables Save and Open, and leaving the view clears it.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Items;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;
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
using System.Threading.Tasks;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview
{
    [RegisterDependency()]
    public class ObjectOverviewViewVM : NavigationAwareViewModel
    {
        #region Private Fields

        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private int _pagesCount;
        /// <summary>
        /// Path of the last rendered PDF; null while none exists or one is being built.
        /// </summary>
        private string _pdfFile;
        private bool _printEmptyObjects;
        /// <summary>
        /// Progress value from the renderer: 0 to 100 is a percentage, while 101 and 102 mark the
        /// writing and loading stages, as decoded in OnRenderProcessChanged.
        /// </summary>
        private double _renderProcess;

        #endregion Private Fields

        #region Public Constructors

        public ObjectOverviewViewVM(IDataService dataService,
            INavigationStatusService statusService,
            ILogger logger,
            IEventAggregator aggregator,
            ILoadingDialogService dialogService) : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            DialogService = dialogService;
            Initialize();
        }

        #endregion Public Constructors

        #region Public Properties

        public U_Users CurrentUser { get; set; }
        public IDataService DataService { get; }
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
        /// <summary>
        /// ID of the dialog shown for the loading and page-building stages; the print result
        /// callback hides it.
        /// </summary>
        public Guid LastMessageID { get; set; }
        public MonthSelectorVM MonthSelectorVM { get; private set; }
        /// <summary>
        /// Rebuilt by ReloadObjects; PrintSelection prints the items whose IsSelected is true.
        /// </summary>
        public ObservableCollection<ObjectOverviewItem> Objects { get; } = new ObservableCollection<ObjectOverviewItem>();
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
        /// OnPdfFileChanged runs in the setter so Save and Open re-check their CanExecute whenever
        /// the path changes.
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

        public bool PrintEmptyObjects
        {
            get
            {
                return _printEmptyObjects;
            }
            set
            {
                _printEmptyObjects = value;
                RaisePropertyChanged(nameof(PrintEmptyObjects));
            }
        }
        public DelegateCommand PrintSelectionCommand { get; private set; }
        /// <summary>
        /// ID of the progress dialog currently shown; each RenderProcess change hides it and may
        /// replace it.
        /// </summary>
        public Guid? ProcessMessageID { get; set; }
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
        public DelegateCommand SaveCommand { get; set; }
        public ISchedulingLookupsDataResult SchedulingLookups { get; private set; }
        /// <summary>
        /// Adding or removing items here sets or clears IsSelected on those items, see
        /// OnSelectedObjectsCollectionChanged.
        /// </summary>
        public ObservableCollection<ObjectOverviewItem> SelectedObjects { get; } = new ObservableCollection<ObjectOverviewItem>();
        public INavigationStatusService StatusService { get; }
        public SharedLibrary.GlobalEnums.UserAccessLevel UserAccessLevel { get; set; }

        #endregion Public Properties

        #region Private Methods

        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
        {
            ReloadObjects();
        }

        /// <summary>
        /// A Reset, as raised by Clear, carries no OldItems, so instead every item in Objects is
        /// deselected.
        /// </summary>
        private void OnSelectedObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var newItem in e.NewItems.OfType<ObjectOverviewItem>())
                        {
                            newItem.IsSelected = true;
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var oldItem in e.OldItems.OfType<ObjectOverviewItem>())
                        {
                            oldItem.IsSelected = false;
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        foreach (var objectItem in Objects)
                        {
                            objectItem.IsSelected = false;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Raised by PdfRenderer during Render; the assignment goes through TaskHelper.ExecuteSync
        /// before OnRenderProcessChanged swaps the dialogs.
        /// </summary>
        private void renderer_RenderProcessChanged(double process)
        {
            TaskHelper.ExecuteSync(() => RenderProcess = process);
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Dropping the path on leave disables Save and Open.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            CleanPdf();
        }


        #endregion Public Methods

        #region Protected Methods

        protected virtual void OnPdfFileChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The previous progress dialog is always hidden first, so at most one is shown. For 37.46
        /// the text reads 37.5%; values below 1 and exactly 100 show nothing new; 101 and 102 show
        /// the writing and loading messages.
        /// </summary>
        protected virtual void OnRenderProcessChanged()
        {
            if (ProcessMessageID != null)
            {
                DialogService.HideDialog(ProcessMessageID.Value);
            }

            if (RenderProcess < 100 && (int)RenderProcess != 0)
            {
                ProcessMessageID = DialogService.ShowDialog($"Erstellen der Seiten {RenderProcess:F1}%", false).ID;
            }

            if ((int)RenderProcess == 101)
            {
                ProcessMessageID = DialogService.ShowDialog("Schreiben der Seiten", false).ID;
            }

            if ((int)RenderProcess == 102)
            {
                ProcessMessageID = DialogService.ShowDialog("Schreiben erfolgreich, PDF Dokument wird geladen!", false).ID;
            }
        }

        private bool CanOpen()
        {
            // The file must still exist on disk; this is re-checked only when PdfFile changes
            // raises CanExecuteChanged.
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

        /// <summary>
        /// Order matters: the commands must exist before PdfFile is first set, since its setter
        /// calls RaiseCanExecuteChanged on them, and CurrentUser must be non-null before its access
        /// type is read. ContinueInitialized comes last so its callback finds everything set up.
        /// </summary>
        private void Initialize()
        {
            SelectedObjects.CollectionChanged += OnSelectedObjectsCollectionChanged;
            KeepAlive = false;
            PrintSelectionCommand = new DelegateCommand(PrintSelection);
            SaveCommand = new DelegateCommand(Save, CanSave);
            OpenCommand = new DelegateCommand(Open, CanOpen);
            MonthSelectorVM = new MonthSelectorVM();
            CurrentUser = StatusService.CurrentUser;
            // The stored access type ID is cast straight to the UserAccessLevel enum; IsAdmin then
            // holds for both Admin and ReadOnly.
            UserAccessLevel = (SharedLibrary.GlobalEnums.UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;
            IsAdmin = UserAccessLevel == SharedLibrary.GlobalEnums.UserAccessLevel.Admin || UserAccessLevel == SharedLibrary.GlobalEnums.UserAccessLevel.ReadOnly;
            DataService.ContinueInitialized(OnDataServiceInitialized);
        }

        private void Open()
        {
            // Explorer.OpenFile reports failure by returning false; the message then suggests
            // saving a copy first.
            if (!Explorer.OpenFile(PdfFile))
            {
                MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
            }
        }

        private void PrintSelection()
        {
            // Clearing first disables Save and Open while a new PDF is built.
            CleanPdf();
            var month = MonthSelectorVM.SelectedMonth.Month;
            var year = MonthSelectorVM.SelectedYear;
            TaskHelper.ExecuteAsync(() =>
            {
                LastMessageID = DialogService.ShowDialog("Laden der Objektdaten (dieser Vorgang kann länger dauern)", false).ID;
                List<PrintTask> jobs = new List<PrintTask>();

                var data = Objects.Where(x => x.IsSelected).ToList();

                // Tasks run in batches of at most max, each batch fully awaited before the next.
                // With max 4 and 10 selected objects, the batches are 0–3, 4–7 and 8–9; tasks
                // returning null are dropped.
                var max = TaskHelper.MaximumParallelQueryTasks;
                for (int i = 0; i < data.Count; i += max)
                {
                    var tasks = data.Skip(i).Take(max).ToList()
                        .Select(x => PrintTask.Run(year, month, x.ObjectID)).ToList();
                    Task.WaitAll(tasks.Cast<Task>().ToArray());
                    foreach (var task in tasks)
                    {
                        if (task.Result != null)
                        {
                            jobs.Add(task.Result);
                        }
                    }
                }
                DialogService.HideDialog(LastMessageID);
                // Unless PrintEmptyObjects is set, a job is kept only if at least one of its pages
                // has work zones; jobs are ordered by cost unit, then name, and their pages are
                // flattened into one list.
                var res = jobs.Where(x => PrintEmptyObjects || x.ResultPageModels.Any(y => y.ObjectWorkZones.Any())).OrderBy(x => x.Object.CostUnit).ThenBy(x => x.Object.Name).SelectMany(x => x.ResultPageModels).ToList();
                LastMessageID = DialogService.ShowDialog($"Erstellen von {res.Count} Seiten (dieser Vorgang kann sehr lange dauern)", false).ID;

                PdfRenderer renderer = new PdfRenderer();
                // The handler is attached only for the duration of Render and detached afterwards.
                renderer.RenderProcessChanged += renderer_RenderProcessChanged;
                var pdf = renderer.Render(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, res);
                renderer.RenderProcessChanged -= renderer_RenderProcessChanged;

                // The PDF path and page count go to the result callback below.
                return Tuple.Create(pdf, res.Count);
            },
            result =>
            {
                // Both dialogs are hidden here, because the last progress dialog (for example the
                // loading message at 102) is still open when rendering ends.
                PagesCount = result.Item2;
                PdfFile = result.Item1;
                DialogService.HideDialog(LastMessageID);
                if (ProcessMessageID.HasValue)
                {
                    DialogService.HideDialog(ProcessMessageID.Value);
                }
            });



        }

        /// <summary>
        /// Duplicate IDs are removed, IDs missing from C_Objects are skipped, and objects whose
        /// company is not in C_Companies are left out. For IDs 5, 5 and 7 where 7 is unknown, one
        /// item for 5 results.
        /// </summary>
        private void ReloadObjects()
        {
            var objectsIDs = DevisionManagerSelectorVM.GetFilteredObjects();
            Objects.Clear();
            foreach (var objectID in objectsIDs.Distinct().Where(x => DataService.DataRepository.C_Objects.ContainsKey(x)))
            {

                var o = DataService.DataRepository.C_Objects[objectID];
                if (DataService.DataRepository.C_Companies.ContainsKey(o.C_CompanyID))
                {
                    Objects.Add(new ObjectOverviewItem(o));
                }

            }
        }

        private void Save()
        {
            // The save dialog suggests the rendered file's own name and starts on the desktop.
            if (PdfFile != null && File.Exists(PdfFile) && MonthSelectorVM.SelectedMonth != null)
            {
                FileInfo info = new FileInfo(PdfFile);
                var d = new SaveFileDialog()
                {
                    FileName = info.Name,
                    Filter = "PDF Datei|*.pdf",
                    FilterIndex = 0,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    OverwritePrompt = true,
                    Title = "Bitte wählen Sie einen Speicherort für die Abrechnung",
                    DefaultExt = ".pdf",
                    CheckPathExists = true
                };
                if (d.ShowDialog().GetValueOrDefault())
                {
                    try
                    {
                        // Copying rather than moving keeps PdfFile valid for Open and later saves;
                        // overwrite is allowed because the dialog already asked.
                        info.CopyTo(d.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and shown to the user, not rethrown.
                        Logger.LogError(ex, $"[ObjectOverviewViewVM] Could not save file");
                        MessageBox.Show("Fehler beim speichern: \r\n\r\n" + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Nested callbacks set the order: refresh the repository, then fetch lookups, then build
        /// the selector and fill Objects; IsInitialized becomes true only at the end.
        /// </summary>
        private void OnDataServiceInitialized(IDataService ds)
        {
            DataService.DataRepository.Refresh(() =>
            {
                DataService.SchedulingRepository.GetSchedulingLookups(CurrentUser, result =>
                {
                    SchedulingLookups = result;
                    DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, SchedulingLookups);
                    // From here on, each selection change rebuilds Objects.
                    DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;


                    ReloadObjects();
                    IsInitialized = true;
                });
            });

        }

        #endregion Private Methods
    }
}
