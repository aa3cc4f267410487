using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills
{
    /// <summary>
    /// Lists the employees working in the selected month, optionally narrowed by division manager,
    /// and renders the hour statement of the selected one into a PDF that can be opened or saved.
    /// A list page can preset employee and month through the settings (Preload).
    /// </summary>
    [RegisterDependency]
    public class EmployeeBillsViewVM : NavigationAwareViewModel
    {
        private DevisionManagerSelectorVM _devisionManagerSelectorVM;
        private string _pdfFile;
        private E_Employees _selectedEmployee;

        public EmployeeBillsViewVM(
            IDataService dataService,
            INavigationStatusService statusService,
            ISettingsService settings,
            ILogger logger,
            IEventAggregator aggregator,
            ILoadingDialogService dialogService) : base(logger, aggregator)
        {
            DataService = dataService;
            Settings = settings;
            DialogService = dialogService;

            KeepAlive = false;
            PrintSelectionCommand = new DelegateCommand(PrintSelection, () => SelectedEmployee != null);
            // Save and Open need the rendered file on disk. This is re-checked only when PdfFile
            // changes, so a file deleted later stays enabled.
            SaveCommand = new DelegateCommand(Save, CanOpen);
            OpenCommand = new DelegateCommand(Open, CanOpen);
            // Reads LastMonth and LastYear, which the list pages set before they jump here.
            MonthSelectorVM = new MonthSelectorVM();
            MonthSelectorVM.MonthChanged += _ => LoadAssignableEmployees();
            MonthSelectorVM.YearChanged += _ => LoadAssignableEmployees();

            // The chain is: data initialised, then the repository refreshed, then the lookups
            // loaded. The selector exists only at the end, and LoadAssignableEmployees waits for
            // it.
            DataService.ContinueInitialized(ds =>
            {
                DataService.DataRepository.Refresh(() =>
                {
                    DataService.SchedulingRepository.GetSchedulingLookups(statusService.CurrentUser, result =>
                    {
                        DevisionManagerSelectorVM = new DevisionManagerSelectorVM(DataService.DataRepository, result);
                        // A manager change filters the WorkingEmployees already loaded, without
                        // querying again.
                        DevisionManagerSelectorVM.SelectedDevisionManagerChanged += _ => ReloadEmployees();
                        LoadAssignableEmployees();
                    });
                });
            });
        }

        public IDataService DataService { get; }

        public DevisionManagerSelectorVM DevisionManagerSelectorVM
        {
            get { return _devisionManagerSelectorVM; }
            set { SetProperty(ref _devisionManagerSelectorVM, value); }
        }

        public ILoadingDialogService DialogService { get; }

        public ObservableCollection<E_Employees> Employees { get; } = new ObservableCollection<E_Employees>();

        public MonthSelectorVM MonthSelectorVM { get; }

        public DelegateCommand OpenCommand { get; }

        public string PdfFile
        {
            get { return _pdfFile; }
            set
            {
                SetProperty(ref _pdfFile, value);
                SaveCommand.RaiseCanExecuteChanged();
                OpenCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand PrintSelectionCommand { get; }

        public DelegateCommand SaveCommand { get; }

        public E_Employees SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                SetProperty(ref _selectedEmployee, value);
                PrintSelectionCommand.RaiseCanExecuteChanged();
            }
        }

        public ISettingsService Settings { get; }

        public IList<IWorkingEmployee> WorkingEmployees { get; private set; } = new List<IWorkingEmployee>();

        public override void OnNavigatedFrom(Prism.Navigation.Regions.NavigationContext navigationContext)
        {
            // Leaving the view disables Save and Open. The rendered file is not deleted.
            PdfFile = null;
        }

        private bool CanOpen()
        {
            return PdfFile != null && File.Exists(PdfFile);
        }

        /// <summary>
        /// Month changes before the lookups arrive are ignored, because the division manager
        /// selector does not exist yet.
        /// </summary>
        private void LoadAssignableEmployees()
        {
            if (DevisionManagerSelectorVM != null && MonthSelectorVM.IsMonthSelected)
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, result =>
                {
                    // The month's result replaces the list before filtering.
                    WorkingEmployees = result;
                    ReloadEmployees();
                });
            }
        }

        private void Open()
        {
            if (!Explorer.OpenFile(PdfFile))
            {
                MessageBox.Show("Die Datei konnte nicht geöffnent werden. Bitte speichern Sie die Datei zunächst mit 'Speichern unter'. Anschließend kann die Datei mit Doppelklick geöffnet werden.");
            }
        }

        /// <summary>
        /// Month, year and employee are read on the UI thread before the background work starts.
        /// </summary>
        private void PrintSelection()
        {
            // Cleared first, so Save and Open stay disabled while a new bill renders.
            PdfFile = null;
            var month = MonthSelectorVM.SelectedMonth.Month;
            var year = MonthSelectorVM.SelectedYear;
            var employee = SelectedEmployee;
            // Written in the work delegate and read in the completion, which hides the same
            // dialog.
            Guid messageID = default;

            TaskHelper.ExecuteAsync(() =>
            {
                messageID = DialogService.ShowDialog("Laden der Arbeitnehmerdaten und Erstellen der Abrechnung").ID;
                // Result blocks this work until printing finishes. Its failures surface wrapped in
                // an AggregateException.
                var task = PrintTask.Run(year, month, employee).Result;
                return new PdfRenderer().Render(task.ResultPageModels);
            },
            file =>
            {
                PdfFile = file;
                DialogService.HideDialog(messageID);
            });
        }

        /// <summary>
        /// Keeps the selected employee when still listed. A preset from a list page selects its
        /// employee once and renders the bill straight away.
        /// </summary>
        private void ReloadEmployees()
        {
            // With a preset, the employee comes from settings rather than the current selection.
            var selectedID = Settings.Preload ? Settings.LastEmployeeID : SelectedEmployee?.E_EmployeeID;
            Employees.Clear();

            // IDs missing from the repository are skipped, and employees not valid in the selected
            // month are left out.
            foreach (var employeeID in DevisionManagerSelectorVM.GetFilteredEmployees(WorkingEmployees).Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                var emp = DataService.DataRepository.E_Employees[employeeID];
                if (emp.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                {
                    Employees.Add(emp);
                }
            }

            // Null when the employee is no longer listed, which disables printing.
            SelectedEmployee = Employees.FirstOrDefault(x => x.E_EmployeeID == selectedID);

            if (Settings.Preload)
            {
                // Cleared before printing, even when the employee is not found, so a preset
                // applies only once.
                Settings.Preload = false;
                if (SelectedEmployee != null)
                {
                    PrintSelection();
                }
            }
        }

        private void Save()
        {
            var fileInfo = new FileInfo(PdfFile);
            var saveFileDialog = new SaveFileDialog
            {
                FileName = fileInfo.Name,
                Filter = "PDF Datei|*.pdf",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                OverwritePrompt = true,
                Title = "Bitte wählen Sie einen Speicherort für die Abrechnung",
                DefaultExt = ".pdf",
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Overwriting is allowed because the dialog already asked. The rendered file
                    // stays where it was.
                    fileInfo.CopyTo(saveFileDialog.FileName, overwrite: true);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "[EmployeeBillsViewVM] Could not save file");
                    // Shows the full exception text, stack trace included.
                    MessageBox.Show("Fehler beim speichern: \r\n\r\n" + e);
                }
            }
        }
    }
}
