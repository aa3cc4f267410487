/*
 * Exports scheduling printouts for a range of months and a chosen set of billing areas into a
 * folder, as combined object PDFs, per-employee PDFs and CSV files. StartExport checks the
 * settings, then handles one month at a time on a background task. ProcessMonth loads that month's
 * data through the scheduling repository, groups objects and employees by company number and runs
 * each enabled export method in turn. Each month's ExportTask collects the files written and the
 * errors raised, and signals its event when done; StartExport waits for that signal before
 * starting the next month. Afterwards CSV files may be merged across months, and all errors are
 * reported together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SOLVONEX.Modules.DataLayer.QueryRepositories.Results;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;
using Prism.Commands;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Dialogs.Events;
using Prism.Events;
using Prism.Mvvm;
using Microsoft.Extensions.Logging;
using Prism.Ioc;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint
{
    /// <summary>
    /// View model of the mass export dialog, owned by a SchedulingPrintViewVM whose DataService,
    /// repositories and Logger it uses throughout.
    /// </summary>
    public class MassExportViewVM : BindableBase
    {
        private bool _exportCsv;
        private double _exportProgress;
        private string _exportStatusMessage;
        private string _folderPath;
        private bool _toggleAllBillingAreas;
        /// <summary>
        /// Set only while OnToggleAllBillingAreasChanged updates every item, so
        /// RaiseBillingAreaCountChanged does not recompute the header checkbox from a partly
        /// updated list.
        /// </summary>
        private bool _isToggling;
        /// <summary>
        /// PDF output, both data areas, and splitting by company and by month start enabled; CSV
        /// starts disabled.
        /// </summary>
        private bool _exportPdf = true;
        private bool _exportSingleEmployees = true;
        private bool _exportWholeObjects = true;
        private bool _isIdle = true;
        private bool _separatelyByCompany = true;
        private bool _separatelyByMonth = true;

        /// <summary>
        /// One entry per active company number and name pair, filled by Initialize in
        /// company-number order.
        /// </summary>
        public ObservableCollection<BillingAreaItem> BillingAreaItems { get; } = [];

        /// <summary>
        /// Parent must be assigned before Initialize, because Initialize reads the company list
        /// through Parent.DataService.
        /// </summary>
        public MassExportViewVM(SchedulingPrintViewVM parent)
        {
            Parent = parent;
            Initialize();
        }

        public DelegateCommand CloseCommand { get; set; }

        public bool ExportCsv
        {
            get => _exportCsv;
            set
            {
                if (value == _exportCsv) return;
                _exportCsv = value;
                RaisePropertyChanged();
            }
        }

        public bool ExportPdf
        {
            get => _exportPdf;
            set
            {
                if (value == _exportPdf) return;
                _exportPdf = value;
                RaisePropertyChanged();
            }
        }

        public double ExportProgress
        {
            get => _exportProgress;
            set
            {
                if (value.Equals(_exportProgress)) return;
                _exportProgress = value;
                RaisePropertyChanged();
            }
        }

        public bool ExportSingleEmployees
        {
            get => _exportSingleEmployees;
            set
            {
                if (value == _exportSingleEmployees) return;
                _exportSingleEmployees = value;
                RaisePropertyChanged();
            }
        }

        public string ExportStatusMessage
        {
            get => _exportStatusMessage;
            set
            {
                if (value == _exportStatusMessage) return;
                _exportStatusMessage = value;
                RaisePropertyChanged();
            }
        } 

        public bool ExportWholeObjects
        {
            get => _exportWholeObjects;
            set
            {
                if (value == _exportWholeObjects) return;
                _exportWholeObjects = value;
                RaisePropertyChanged();
            }
        }

        public string FolderPath
        {
            get => _folderPath;
            set
            {
                if (value == _folderPath) return;
                _folderPath = value;
                RaisePropertyChanged();
            }
        }

        public bool IsIdle
        {
            get => _isIdle;
            set
            {
                if (value == _isIdle) return;
                _isIdle = value;
                RaisePropertyChanged();
            }
        }

        public MonthSelectorVM MonthFromSelectorVm { get; set; }
        public MonthSelectorVM MonthToSelectorVm { get; set; }
        /// <summary>
        /// Source of the data service, repositories and logger used by every export step.
        /// </summary>
        public SchedulingPrintViewVM Parent { get; }

        /// <summary>
        /// Counted again on every read; the UI is told to refresh it through
        /// RaiseBillingAreaCountChanged.
        /// </summary>
        public int SelectedBillingAreas
        {
            get { return BillingAreaItems.Count(x => x.IsSelected); }
        }

        public bool ToggleAllBillingAreas
        {
            get => _toggleAllBillingAreas;
            // SetProperty calls OnToggleAllBillingAreasChanged only when the value actually
            // changes, so setting the same value again leaves the item selections untouched.
            set => SetProperty(ref _toggleAllBillingAreas, value, OnToggleAllBillingAreasChanged);
        }

        /// <summary>
        /// Copies the header checkbox value onto every billing area, with _isToggling set for the
        /// duration of the loop.
        /// </summary>
        private void OnToggleAllBillingAreasChanged()
        {
            _isToggling = true;
            foreach (var item in BillingAreaItems)
                item.IsSelected = ToggleAllBillingAreas;
            _isToggling = false;
        }

        public DelegateCommand SelectFolderCommand { get; set; }

        public bool SeparatelyByCompany
        {
            get => _separatelyByCompany;
            set
            {
                if (value == _separatelyByCompany) return;
                _separatelyByCompany = value;
                RaisePropertyChanged();
            }
        }

        public bool SeparatelyByMonth
        {
            get => _separatelyByMonth;
            set
            {
                if (value == _separatelyByMonth) return;
                _separatelyByMonth = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand StartExportCommand { get; set; }

        /// <summary>
        /// Unless a bulk toggle is running, sets the header checkbox to true only if every item is
        /// selected. It writes the backing field and raises the event by hand instead of using the
        /// property setter, because the setter would run OnToggleAllBillingAreasChanged and
        /// overwrite the user's individual choices. The selected count is announced in both cases.
        /// </summary>
        public void RaiseBillingAreaCountChanged()
        {
            if (!_isToggling)
            {
                _toggleAllBillingAreas = BillingAreaItems.All(x => x.IsSelected);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToggleAllBillingAreas)));
            }
            RaisePropertyChanged(nameof(SelectedBillingAreas));
        }

        private void Close()
        {
            // Closes the dialog by publishing a CloseUserDialogEvent through the event aggregator
            // taken from the service locator.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<ICloseUserDialogEvent>>()
                .Publish(new CloseUserDialogEvent());
        }

        /// <summary>
        /// Builds the CSV export for one month. Within each company group, the objects are printed
        /// in batches, their page view models are collected, and CalculateCsvExport turns them into
        /// a data string and a metadata string, which are written to the "csv" subfolder. Errors
        /// for a single billing area are recorded, and the remaining areas of the group still run.
        /// </summary>
        private Task ExportCsvAsync(ExportTask exportTask, short year, short month, List<BillingAreaItem> selectedCompanies, Dictionary<int, HashSet<C_Objects>>? objectsByCompanyNumber)
        {
            return Task.Run(() =>
            {
                List<PrintTask> cTasks;

                try
                {
                    // When SeparatelyByCompany is off, every selected company falls into one group
                    // keyed "Alle", so a single file pair covers all of them.
                    foreach (var companyGroup in selectedCompanies.GroupBy(x => SeparatelyByCompany ? x.DisplayName : "Alle").ToList())
                    {
                        List<PrintPageViewVM> printPageViewModels = new();
                        foreach (var item in companyGroup)
                            try
                            {
                                SetStatus($"Verarbeite {exportTask.Month:M} CSV-Export für Kostenstellen: {item.DisplayName}", 0);
                                HashSet<C_Objects>? objects;
                                // Billing areas with no active object scheduled in this month have
                                // no entry and are skipped.
                                if (!objectsByCompanyNumber.TryGetValue(item.Number, out objects))
                                    continue;
                                cTasks = new();
                                var selectedObjects = objects.OrderBy(x => x.CostUnit).ToList();
                                var maxParallelQueryTasks = TaskHelper.MaximumParallelQueryTasks;
                                var taskId = 0;

                                // Objects are printed in batches of MaximumParallelQueryTasks,
                                // waiting for each batch to finish. With a limit of 4 and 10
                                // objects, the batches start at indexes 0, 4 and 8 and hold 4, 4
                                // and 2 tasks, and ++taskId numbers them 1 to 10 out of a total of
                                // 10.
                                for (var index = 0; index < selectedObjects.Count; index += maxParallelQueryTasks)
                                {
                                    var printTasks = selectedObjects.Skip(index).Take(maxParallelQueryTasks).ToList().Select(x => PrintTask.Run(false, false, false, false,
                                        year, month, x.C_ObjectID, null, null, ++taskId, selectedObjects.Count, monthScheduleResult: GetResultForObject(exportTask.MonthDataResult, x.C_ObjectID))).ToList();

                                    Task.WaitAll(printTasks.Cast<Task>().ToArray());

                                    // A print task whose result is null adds nothing to the
                                    // output.
                                    foreach (var printTask in printTasks)
                                        if (printTask.Result != null)
                                            cTasks.Add(printTask.Result);
                                }

                                // Pages are ordered by cost unit and then by object name, so the
                                // CSV rows follow the same order as the object PDF.
                                printPageViewModels.AddRange(cTasks.OrderBy(x => x.Object.CostUnit).ThenBy(x => x.Object.Name)
                                    .SelectMany(x => x.ResultViewModels).ToList());
                            }
                            catch (Exception ex)
                            {
                                exportTask.Errors.Add(($"Export Abrechnungskreis nach Kostenstellen {item.DisplayName} fehlgeschlagen {exportTask.Month:M}", ex));
                            }

                        var resultFiles = SchedulingPrintViewVM.CalculateCsvExport(printPageViewModels, Parent.DataService, progress =>
                        {
                            SetStatus($"{companyGroup.Key}: CSV Generierung Fortschritt", progress);
                        });

                        // Files are written only when both the data string and the metadata string
                        // contain text; otherwise this group produces no CSV.
                        if (!string.IsNullOrWhiteSpace(resultFiles.metaDataCsvString) && !string.IsNullOrWhiteSpace(resultFiles.csvString))
                        {
                            var tmp = Path.Combine(FolderPath, "csv");

                            if (!Directory.Exists(tmp))
                                Directory.CreateDirectory(tmp);

                            // When exports are split by company, or only one company was selected,
                            // Single() takes the group's only item and its number and name form
                            // the file name. Otherwise the sorted company numbers are joined with
                            // hyphens, for example 3-12-40.
                            var fileName = SeparatelyByCompany || exportTask.SelectedCompanies.Count == 1
                                ? $"{companyGroup.Single().Number}_{companyGroup.Single().Name}"
                                : string.Join("-", companyGroup.Select(x => x.Number).OrderBy(x => x));
                            
                            // The month is padded to two digits and followed by the year, so month
                            // 3 appears as "03-" followed by the four-digit year.
                            var filePath = Path.Combine(tmp, $"{fileName}_{month:D2}-{year}_stundenlisten-export.csv");

                            if (File.Exists(filePath))
                                File.Delete(filePath);
                            File.WriteAllText(filePath, resultFiles.csvString, Encoding.UTF8);
                            // The recorded name leaves out the month and year, so StartExport can
                            // group the same company's files from different months when it merges
                            // them.
                            exportTask.ExportFiles.Add(($"{fileName}_stundenlisten-export.csv", filePath));
                            
                            var filePath2 = Path.Combine(tmp, $"{fileName}_{month:D2}-{year}_metadaten-export.csv");

                            if (File.Exists(filePath2))
                                File.Delete(filePath2);
                            File.WriteAllText(filePath2, resultFiles.metaDataCsvString, Encoding.UTF8);
                            
                            exportTask.ExportFiles.Add(($"{fileName}_metadaten-export.csv", filePath2));
                        }
                    }
                }
                catch (Exception ex)
                {
                    exportTask.Errors.Add(($"Export Objekte fehlgeschlagen", ex));
                }
            });
        }

        /// <summary>
        /// Builds the per-employee PDF for one month. Within each company group, every distinct
        /// employee and object pair is printed in batches and tagged with a sort key. The pages are
        /// then ordered by that key, a Doi is assigned to the first page of each employee, and
        /// everything is rendered into one PDF that is moved into the "einzel" subfolder.
        /// </summary>
        private Task ExportSingleEmployeesAsync(ExportTask exportTask, short year, short month, List<BillingAreaItem> selectedCompanies, Dictionary<int, HashSet<(int EmployeeId, int EmployeeNumber, int ObjectId)>> employeesByCompanyNumber)
        {
            return Task.Run(() =>
            {
                List<PrintTask> cTasks;

                try
                {
                    var dr = Parent.DataService.DataRepository;
                    foreach (var companyGroup in selectedCompanies.GroupBy(x =>SeparatelyByCompany ? x.DisplayName : "Alle").ToList())
                    {
                        List<(string sortKey, List<PrintPageViewVM> pages)> printPageViewModels = new();
                        foreach (var item in companyGroup)
                            try
                            {
                                SetStatus($"Verarbeite {exportTask.Month:M} Arbeitnehmer: {item.DisplayName}", 0);
                                HashSet<(int EmployeeId, int EmployeeNumber, int ObjectId)>? employees;
                                if (!employeesByCompanyNumber.TryGetValue(item.Number, out employees))
                                    continue;
                                cTasks = new();
                                var selectedEmployees = employees.OrderBy(x => x.EmployeeNumber).ToList();
                                var maxParallelQueryTasks = TaskHelper.MaximumParallelQueryTasks;
                                var taskId = 0;
                                // A set entry is a triple that includes the employee number, so
                                // only distinct employee and object pairs are printed. An employee
                                // scheduled in two objects therefore gets two print tasks.
                                var employeesToProcess = selectedEmployees.Select(x => (x.EmployeeId, x.ObjectId)).Distinct().ToList();
                                for (var index = 0; index < employeesToProcess.Count; index += maxParallelQueryTasks)
                                {
                                    // Unlike the object exports, the second flag is set and
                                    // EmployeeId is passed as the filter. The total passed is
                                    // selectedEmployees.Count, not the number of pairs.
                                    var printTasks = employeesToProcess.Skip(index).Take(maxParallelQueryTasks).ToList().Select(x => PrintTask.Run(false, true, false, false,
                                        year, month, x.ObjectId, null, x.EmployeeId, ++taskId, selectedEmployees.Count, monthScheduleResult: GetResultForObject(exportTask.MonthDataResult, x.ObjectId))).ToList();

                                    Task.WaitAll(printTasks.Cast<Task>().ToArray());

                                    foreach (var printTask in printTasks)
                                        if (printTask.Result != null)
                                            cTasks.Add(printTask.Result);
                                }
                                
                                // Maps employee ids to employee numbers so that pages can be
                                // sorted by employee number rather than by id.
                                var employeeIdToNumber = selectedEmployees.Select(x => (x.EmployeeId, x.EmployeeNumber)).Distinct().ToDictionary(x => x.EmployeeId, x => x.EmployeeNumber);
                                // The key pads its numeric parts so that string order matches
                                // number order. Employee number 42, company number 7, cost unit
                                // 1234 and object name Lager give
                                // "0000000042-00007-0000001234-Lager". Pages are therefore sorted
                                // by employee, then company, cost unit and object.
                                printPageViewModels.AddRange(cTasks.Select(x => ($"{employeeIdToNumber[x.EmployeeIdFilter.Value]:D10}-{x.Company.CompanyNumber:D5}-{x.Object.CostUnit:D10}-{x.Object.Name}", x.ResultViewModels)));
                            }
                            catch (Exception ex)
                            {
                                exportTask.Errors.Add(($"Export Abrechnungskreis nach Arbeitnehmern {item.DisplayName} fehlgeschlagen {exportTask.Month:M}", ex));
                            }

                        PdfRenderer pdfRenderer = new();
                        pdfRenderer.RenderProcessChanged += e =>
                        {
                            SetStatus($"{companyGroup.Key}: PDF Render Progress ", e);
                        };
                        // Despite its name, this holds the employee id of the last page that
                        // received a Doi. Only the first page of each consecutive run of pages for
                        // the same employee is given one.
                        int? employeeNumber = null;
                        var ordered = printPageViewModels.OrderBy(x => x.sortKey).SelectMany(x => x.pages).ToList();
                        foreach (var printPageViewModel in ordered)
                        {
                            var schedule = printPageViewModel.Schedule1;
                            if (schedule != null)
                            {
                                var employeeId = schedule.ZoneSchedule.E_EmployeeID;
                                if (employeeId != null)
                                {
                                    E_Employees employee;
                                    // The Doi is assigned only when the employee is found in the
                                    // repository and has an employee number.
                                    if (employeeNumber != employeeId && dr.E_Employees.TryGetValue(employeeId.Value, out employee) && employee.EmployeeNumber.HasValue)
                                    {
                                        employeeNumber = employeeId;
                                        // The company is taken from the employee's default object;
                                        // an employee with no default object gets -1 as the lookup
                                        // key, which finds nothing, so the page's own
                                        // CompanyNumber is used instead.
                                        var obj = dr.C_Objects.TryGetValue(employee.C_ObjectID ?? -1, out var tObj) ? tObj : null;
                                        var comp = obj != null ? dr.C_Companies[obj.C_CompanyID] : null;
                                        var doi = DoiHelper.SchedulingEmployeeDoi(comp?.CompanyNumber ?? printPageViewModel.CompanyNumber,
                                            (int)employee.EmployeeNumber!, year, month);
                                        printPageViewModel.Doi = doi;
                                    }
                                }
                            }
                        }

                        // Render returns a path, and the file is moved into the export folder only
                        // if it exists at that path.
                        var filePath = pdfRenderer.Render(ordered);

                        if (File.Exists(filePath))
                        {
                            var fileName = SeparatelyByCompany || exportTask.SelectedCompanies.Count == 1
                                ? $"{companyGroup.Single().Number}_{companyGroup.Single().Name}"
                                : string.Join("-", companyGroup.Select(x => x.Number).OrderBy(x => x));
                            
                            var tmp = Path.Combine(FolderPath, "einzel");

                            if (!Directory.Exists(tmp))
                                Directory.CreateDirectory(tmp);

                            var tmpath = Path.Combine(tmp, $"{fileName}_{month:D2}-{year}_einzel.pdf");
                            // The target is deleted first because File.Move without the overwrite
                            // option throws if the destination already exists. A re-run of the
                            // same month therefore replaces the earlier file.
                            if (File.Exists(tmpath))
                                File.Delete(tmpath);

                            File.Move(filePath, tmpath);
                            exportTask.ExportFiles.Add(($"{fileName}_einzel.pdf", tmpath));
                        }
                    }
                }
                catch (Exception ex)
                {
                    exportTask.Errors.Add(($"Export Objekte fehlgeschlagen {exportTask.Month:M}", ex));
                }
            });
        }

        /// <summary>
        /// Builds the combined object PDF for one month. It follows the same batching and
        /// per-billing-area error handling as the CSV export, but renders the ordered pages into
        /// one PDF per company group, moved into the "alle" subfolder.
        /// </summary>
        private Task ExportWholeObjectsAsync(ExportTask exportTask, short year, short month, List<BillingAreaItem> selectedCompanies, Dictionary<int, HashSet<C_Objects>> objectsByCompanyNumber)
        {
            return Task.Run(() =>
            {
                try
                {
                    foreach (var companyGroup in selectedCompanies.GroupBy(x => SeparatelyByCompany ? x.DisplayName : "Alle").ToList())
                    {
                        List<PrintPageViewVM> printPageViewModels = new();
                        foreach (var item in companyGroup)
                            try
                            {
                                SetStatus($"Verarbeite {exportTask.Month:M} Kostenstellen: {item.DisplayName}", 0);
                                if (!objectsByCompanyNumber.TryGetValue(item.Number, out var objects))
                                    continue;
                                var selectedObjects = objects.OrderBy(x => x.CostUnit).ToList();
                                List<PrintTask> objectTasks = new();
                                var taskId = 0;
                                var maxParallelQueryTasks = TaskHelper.MaximumParallelQueryTasks;

                                for (var index = 0; index < selectedObjects.Count; index += maxParallelQueryTasks)
                                {
                                    // The first flag is set and no employee filter is passed; each
                                    // object is printed against its own slice of the month data.
                                    var printTasks = selectedObjects.Skip(index).Take(maxParallelQueryTasks).ToList().Select(x => PrintTask.Run(true, false, false, false,
                                        year, month, x.C_ObjectID, null, null, ++taskId, selectedObjects.Count, monthScheduleResult: GetResultForObject(exportTask.MonthDataResult, x.C_ObjectID))).ToList();

                                    Task.WaitAll(printTasks.Cast<Task>().ToArray());

                                    foreach (var printTask in printTasks)
                                        if (printTask.Result != null)
                                            objectTasks.Add(printTask.Result);
                                }

                                printPageViewModels.AddRange(objectTasks.OrderBy(x => x.Object.CostUnit).ThenBy(x => x.Object.Name)
                                    .SelectMany(x => x.ResultViewModels).ToList());
                            }
                            catch (Exception ex)
                            {
                                exportTask.Errors.Add(($"Export Abrechnungskreis nach Kostenstellen {item.DisplayName} fehlgeschlagen {exportTask.Month:M}", ex));
                            }

                        PdfRenderer pdfRenderer = new();
                        pdfRenderer.RenderProcessChanged += e =>
                        {
                            SetStatus($"{companyGroup.Key}: PDF Render Progress ", e);
                        };

                        // An empty page list still goes to the renderer; a file is moved only if
                        // the returned path exists.
                        var filePath = pdfRenderer.Render(printPageViewModels);

                        if (File.Exists(filePath))
                        {
                            var fileName = SeparatelyByCompany || exportTask.SelectedCompanies.Count == 1
                                ? $"{companyGroup.Single().Number}_{companyGroup.Single().Name}"
                                : string.Join("-", companyGroup.Select(x => x.Number).OrderBy(x => x));

                            var tmp = Path.Combine(FolderPath, "alle");

                            if (!Directory.Exists(tmp))
                                Directory.CreateDirectory(tmp);

                            var tmpath = Path.Combine(tmp, $"{fileName}_{month:D2}-{year}_alle.pdf");
                            if (File.Exists(tmpath))
                                File.Delete(tmpath);

                            File.Move(filePath, tmpath);
                            exportTask.ExportFiles.Add(($"{fileName}_alle.pdf", tmpath));
                        }
                    }
                }
                catch (Exception ex)
                {
                    exportTask.Errors.Add(($"Export Objekte fehlgeschlagen {exportTask.Month:M}", ex));
                }
            });
        }

        /// <summary>
        /// Cuts the month's bulk result down to the rows reachable from one object. The month
        /// schedules of that object lead to its zone schedules, those lead to the week-day and day
        /// schedules, and the day schedules lead to the addition details. Craft types,
        /// default-object employees and zone schedule bills are returned empty. It throws if
        /// ProcessMonth has not stored the month data on the task yet.
        /// </summary>
        private ISchedulingMonthDataResult GetResultForObject(ISchedulingMonthDataResult result, int cObjectId)
        {
            if (result == null)
                throw new InvalidOperationException("month result not loaded");

            var monthSchedules = result.S_MonthSchedules.Where(x => x.C_ObjectID == cObjectId).ToDictionary(x => x.S_MonthScheduleID, x => x);
            var zoneSchedules = result.S_ZoneSchedules.Where(x => monthSchedules.ContainsKey(x.S_MonthScheduleID)).ToDictionary(x => x.S_ZoneScheduleID, x => x);
            var weekSchedules = result.S_WeekDaySchedules.Where(x => zoneSchedules.ContainsKey(x.S_ZoneScheduleID)).ToList();
            var daySchedules = result.S_DaySchedules.Where(x => zoneSchedules.ContainsKey(x.S_ZoneScheduleID)).ToDictionary(x => x.S_DayScheduleID, x => x);
            var addDetails = result.S_DayAdditionDetails.Where(x => daySchedules.ContainsKey(x.S_DayScheduleID)).ToList();
            
            return new SchedulingMonthDataResult()
            {
                S_MonthSchedules = monthSchedules.Values.ToList(),
                S_ZoneSchedules = zoneSchedules.Values.ToList(),
                S_WeekDaySchedules = weekSchedules,
                S_DaySchedules = daySchedules.Values.ToList(),
                S_DayAdditionDetails = addDetails,
                C_Objects_CraftTypes = new List<C_Objects_CraftTypes>(),
                EmployeesWithObjectAsDefault = new HashSet<int>(),
                S_ZoneScheduleBills = new List<S_ZoneScheduleBills>()
            };
        }
        
        /// <summary>
        /// Creates the commands and month selectors and fills BillingAreaItems from the active
        /// companies. Companies sharing a number and name are merged into one item that holds all
        /// of their ids.
        /// </summary>
        private void Initialize()
        {
            SelectFolderCommand = new DelegateCommand(SelectFolder);
            StartExportCommand = new DelegateCommand(StartExport);
            CloseCommand = new DelegateCommand(Close);
            MonthFromSelectorVm = new MonthSelectorVM(false);
            MonthToSelectorVm = new MonthSelectorVM(false);

            foreach (var item in Parent.DataService.DataRepository.C_Companies.Values.Where(x => x.IsActive)
                         .GroupBy(x => new { x.CompanyNumber, x.CompanyName }).OrderBy(x => x.Key.CompanyNumber).ThenBy(x => x.Key.CompanyName))
            {
                var companyIds = item.Select(x => x.C_CompanyID).ToList();
                BillingAreaItems.Add(new BillingAreaItem(this, item.Key.CompanyNumber, item.Key.CompanyName, companyIds)
                {
                    IsSelected = companyIds.Any(x => Parent.DataService.DataRepository.C_Companies[x].ClientNumber != null) && !item.Key.CompanyName.Contains("Test")
                });
            }
        }

        /// <summary>
        /// Requests the month's export data for all company ids of the selected billing areas and
        /// does the work inside the repository callback. The task's CompletedEvent is set in the
        /// finally block, after all awaited exports have finished or failed, and StartExport blocks
        /// on that event.
        /// </summary>
        private void ProcessMonth(ExportTask task)
        {
            var month = (short)task.Month.Month;
            var year = (short)task.Month.Year;
            var dr = Parent.DataService.DataRepository;
            var selectedCompanies = task.SelectedCompanies;
            var companyIds = task.SelectedCompanies.SelectMany(x => x.CompanyIds).Distinct().ToList();

            Parent.DataService.SchedulingRepository.GetMassExportData(year, month, companyIds, async result =>
            {
                try
                {
                    // Stored on the task so GetResultForObject can slice it for each object.
                    task.MonthDataResult = result;

                    var objectsByCompanyNumber = new Dictionary<int, HashSet<C_Objects>>();
                    var employeesByCompanyNumber = new Dictionary<int, HashSet<(int EmployeeId, int EmployeeNumber, int ObjectId)>>();

                    var zoneSchedulesByMonthId = result.S_ZoneSchedules.GroupBy(x => x.S_MonthScheduleID).ToDictionary(x => x.Key, x => x.ToList());
                    // Only month schedules for exactly this month and year are used; schedules
                    // whose object or company is missing or inactive are skipped.
                    foreach (var schedule in result.S_MonthSchedules.Where(x => x.Month == month && x.Year == year))
                    {
                        if (!dr.C_Objects.TryGetValue(schedule.C_ObjectID, out var obj))
                            continue;

                        if (!dr.C_Companies.TryGetValue(obj.C_CompanyID, out var company))
                            continue;

                        if (!obj.IsActive || !company.IsActive)
                            continue;

                        // Objects are keyed by company number, not by company id, so the objects
                        // of all companies sharing a number end up in one set, which matches a
                        // BillingAreaItem.Number.
                        if (!objectsByCompanyNumber.ContainsKey(company.CompanyNumber))
                            objectsByCompanyNumber[company.CompanyNumber] = new HashSet<C_Objects>();

                        objectsByCompanyNumber[company.CompanyNumber].Add(obj);

                        // The employee set is created even when the object has no zone schedules,
                        // so every company number with objects also has an entry here.
                        if (!employeesByCompanyNumber.ContainsKey(company.CompanyNumber))
                            employeesByCompanyNumber[company.CompanyNumber] = new HashSet<(int EmployeeId, int EmployeeNumber, int ObjectId)>();

                        if (!zoneSchedulesByMonthId.TryGetValue(schedule.S_MonthScheduleID, out var zones))
                            continue;
                        
                        foreach (var zone in zones)
                        {
                            var emplId = zone.E_EmployeeID;
                            if (emplId == null)
                                continue;

                            E_Employees employee;
                            if (!dr.E_Employees.TryGetValue(emplId.Value, out employee))
                                continue;

                            if (!employee.IsActive)
                                continue;

                            if (employee.EmployeeNumber == null)
                                continue;

                            if (!dr.C_WorkZones.TryGetValue(zone.C_WorkZoneID, out var workZone))
                                continue;

                            if (!workZone.IsActive)
                                continue;
                            
                            // An employee is added only if they are active, have an employee
                            // number, and are assigned through a zone whose work zone exists and
                            // is active.
                            employeesByCompanyNumber[company.CompanyNumber].Add((employee.E_EmployeeID, employee.EmployeeNumber.Value, obj.C_ObjectID));
                        }
                    }

                    // The exports run one after another in a fixed order: object PDF, employee
                    // PDF, then CSV. Each one awaits the previous, so they never write to the
                    // task's lists at the same time.
                    if (ExportPdf)
                    {
                        if (ExportWholeObjects)
                            await ExportWholeObjectsAsync(task, year, month, selectedCompanies, objectsByCompanyNumber);
                        if (ExportSingleEmployees)
                            await ExportSingleEmployeesAsync(task, year, month, selectedCompanies, employeesByCompanyNumber);
                    }

                    if (ExportCsv)
                        await ExportCsvAsync(task, year, month, selectedCompanies, objectsByCompanyNumber);

                    // Opens the export folder after each processed month.
                    Explorer.ShowFolder(FolderPath);
                }
                catch (Exception ex)
                {
                    // Any failure outside the per-area and per-export handlers is recorded on the
                    // shared error list instead of being thrown.
                    task.Errors.Add(("Fehler beim Erstellen der Daten", ex));
                }
                finally
                {
                    task.CompletedEvent.Set();
                }
            }); 
        }

        /// <summary>
        /// Opens a folder picker starting at the desktop. FolderPath changes only if the user
        /// confirms and the chosen folder exists; cancelling keeps the previous path.
        /// </summary>
        private void SelectFolder()
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK && Directory.Exists(folderBrowserDialog.SelectedPath))
                FolderPath = folderBrowserDialog.SelectedPath;
        }

        /// <summary>
        /// The export methods run inside Task.Run, so status text and progress are set through
        /// TaskHelper.ExecuteSync rather than written to the bound properties directly from the
        /// worker.
        /// </summary>
        private void SetStatus(string statusMessage, double progress)
        {
            TaskHelper.ExecuteSync(() =>
            {
                ExportStatusMessage = statusMessage;
                ExportProgress = progress;
            });
        }

        /// <summary>
        /// Checks the settings in order and stops at the first problem, showing its message in the
        /// status text: folder, data area, export format, billing area, and month order. If all
        /// checks pass, it runs every month on a background task and reports the elapsed time and
        /// any errors when finished.
        /// </summary>
        private void StartExport()
        {
            if (string.IsNullOrWhiteSpace(FolderPath))
            {
                ExportStatusMessage = "Export Verzeichnis nicht ausgewählt!";
                return;
            }

            // CSV counts as a data area here, so CSV alone passes this check even when both PDF
            // areas are off.
            if (!ExportSingleEmployees && !ExportWholeObjects && !ExportCsv)
            {
                ExportStatusMessage = "Kein Datenbereich ausgewählt! (Mitarbeiter/Objekte)";
                return;
            }

            if (!ExportPdf && !ExportCsv)
            {
                ExportStatusMessage = "Kein Export-Verfahren ausgewählt! (PDF/CSV)";
                return;
            }

            if (!BillingAreaItems.Any(x => x.IsSelected))
            {
                ExportStatusMessage = "Kein Abrechnungskreis ausgewählt!";
                return;
            }
            
            if (MonthFromSelectorVm.FirstDayOfMonth > MonthToSelectorVm.LastDayOfMonth)
            {
                ExportStatusMessage = "Export Start-Monat muss kleiner oder gleich dem Ende-Monat sein!";
                return;
            }

            List<BillingAreaItem> selectedCompanies = BillingAreaItems.Where(x => x.IsSelected).ToList();
            if (selectedCompanies.Count <= 0)
            {
                ExportStatusMessage = "Kein Abrechnungskreis ausgewählt";
                return;
            }

            // The stopwatch covers data loading, all months and the CSV merge; its elapsed time is
            // shown when the export finishes.
            var sw = Stopwatch.StartNew();
            IsIdle = false;
            ExportStatusMessage = "Lade Daten für Export";
            // One error list is shared by every month's ExportTask, so all failures are shown
            // together at the end.
            var errors = new List<(string Message, Exception Exception)>();
            TaskHelper.ExecuteAsync(() =>
            {
                var tasks = new List<ExportTask>();

                // Steps from the first day of the start month while the date is before the last
                // day of the end month. From March to May this gives the 1st of March, April and
                // May; the 1st of June is not before the 31st of May, so the loop stops.
                for (var date = MonthFromSelectorVm.FirstDayOfMonth; date < MonthToSelectorVm.LastDayOfMonth; date = date.AddMonths(1))
                {
                    var exportTask = new ExportTask
                    {
                        Month = date,
                        SelectedCompanies = selectedCompanies,
                        Errors = errors
                    };

                    tasks.Add(exportTask);
                    ProcessMonth(exportTask);
                    // Waiting here handles the months strictly one after another; the next month's
                    // data is requested only after this one has set its CompletedEvent.
                    exportTask.CompletedEvent.WaitOne();
                }

                try
                {
                    // The merge runs only when CSV is enabled, splitting by month is off, and the
                    // start and end months differ, which the comparison of the two last days
                    // detects.
                    if (ExportCsv && !SeparatelyByMonth && MonthFromSelectorVm.LastDayOfMonth != MonthToSelectorVm.LastDayOfMonth)
                    {
                        // Files are grouped by their recorded name, which leaves out the month, so
                        // each group holds one company's monthly files. Their lines are appended,
                        // in path order, into one file under that name in the "csv" folder, and
                        // each monthly file is deleted after it is appended.
                        var csvGroups = tasks.SelectMany(x => x.ExportFiles).Where(x => x.path.EndsWith(".csv")).GroupBy(x => x.name).ToList();
                        foreach (var csvGroup in csvGroups)
                        {
                            var expPath = Path.Combine(FolderPath, "csv", csvGroup.Key);
                            if (File.Exists(expPath))
                                File.Delete(expPath);
                            foreach (var tmp in csvGroup.OrderBy(x => x.path))
                            {
                                File.AppendAllLines(expPath, File.ReadAllLines(tmp.path, Encoding.UTF8));
                                File.Delete(tmp.path);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A merge failure is only logged and not added to the error list, so it does
                    // not appear in the final message box.
                    Parent.Logger.LogError(ex, $"[{nameof(MassExportViewVM)}] Export csv file merge error");
                }

                return tasks;
            }, completedTasks =>
            {
                IsIdle = true;
                sw.Stop();
                ExportStatusMessage = "Fertig " + sw.Elapsed;
                if (errors.Any())
                {
                    // Messages are separated by a blank line; one AggregateException carrying
                    // every recorded exception is logged along with them.
                    var str = string.Join(Environment.NewLine + Environment.NewLine, errors.Select(x => x.Message));
                    var ex = new AggregateException(str, errors.Select(x => x.Exception));
                    Parent.Logger.LogError(ex, $"[{nameof(MassExportViewVM)}] Export error: {ex}");
                    MessageBox.Show(str, "Beim Export sind folgende Fehler aufgetreten!", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }, null);
        }

        /// <summary>
        /// Holds the state of one month's export: its inputs, the data loaded for it, the files
        /// written and the event that tells the waiting StartExport loop the month is done.
        /// </summary>
        private class ExportTask
        {
            public List<(string Message, Exception Exception)>? Errors { get; set; }
            /// <summary>
            /// Each entry pairs a file name without month and year with the full path written, used
            /// later by the CSV merge.
            /// </summary>
            public List<(string name, string path)> ExportFiles { get; } = new();
            public DateTime Month { get; set; }
            /// <summary>
            /// Starts unsignalled and is set once by ProcessMonth whether the month succeeds or
            /// fails.
            /// </summary>
            public ManualResetEvent CompletedEvent { get; } = new(false);
            public ISchedulingMonthDataResult? MonthDataResult { get; set; }

            public List<BillingAreaItem>? SelectedCompanies { get; set; }
        }
    }
}
