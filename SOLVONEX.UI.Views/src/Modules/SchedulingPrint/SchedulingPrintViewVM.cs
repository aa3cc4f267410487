using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint;

/// <summary>
/// Mass print ("Massendruck"): the schedules of one month for the selected objects, and for the
/// selected employees their zones in every object they work in, as one PDF; optionally only the
/// billing and calculation are refreshed in the database. Opens the mass export dialog.
/// </summary>
[RegisterDependency]
public class SchedulingPrintViewVM : NavigationAwareViewModel
{
    private int _pagesCount;
    private string _pdfFile;
    private bool _printEmptyWorkZones;
    private bool _refreshBilling;
    private bool _refreshCalculation;
    private bool _singleWorkzonePrint;

    public SchedulingPrintViewVM(IDataService dataService, ILogger logger, IEventAggregator aggregator, ILoadingDialogService dialogService) : base(logger, aggregator)
    {
        DataService = dataService;
        DialogService = dialogService;
        PrintCommand = new DelegateCommand(Print);
        SaveCommand = new DelegateCommand(Save, () => File.Exists(PdfFile));
        OpenCommand = new DelegateCommand(() => Explorer.OpenFile(PdfFile), () => File.Exists(PdfFile));
        MassExportCommand = new DelegateCommand(() => Aggregator.GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowMassExportViewEvent(new MassExportViewVM(this))));
        MonthSelectorVM = new MonthSelectorVM();
        MonthSelectorVM.MonthChanged += _ => LoadEmployees();
        MonthSelectorVM.YearChanged += _ => LoadEmployees();

        DataService.ContinueInitialized(ds => DataService.DataRepository.Refresh(() =>
        {
            foreach (var item in DataService.DataRepository.C_Objects.Values.Where(x => x.IsActive).OrderBy(x => x.CostUnit).ThenBy(x => x.Name))
                Objects.Add(new ObjectSelectionItem(item));
            LoadEmployees();
        }));
    }

    public IDataService DataService { get; }

    public ILoadingDialogService DialogService { get; }

    public ObservableCollection<EmployeeSelectionItem> Employees { get; } = [];

    public DelegateCommand MassExportCommand { get; }

    public MonthSelectorVM MonthSelectorVM { get; }

    public ObservableCollection<ObjectSelectionItem> Objects { get; } = [];

    public DelegateCommand OpenCommand { get; }

    public int PagesCount
    {
        get => _pagesCount;
        set => SetProperty(ref _pagesCount, value);
    }

    public string PdfFile
    {
        get => _pdfFile;
        set => SetProperty(ref _pdfFile, value, () =>
        {
            SaveCommand.RaiseCanExecuteChanged();
            OpenCommand.RaiseCanExecuteChanged();
        });
    }

    public DelegateCommand PrintCommand { get; }

    public bool PrintEmptyWorkZones
    {
        get => _printEmptyWorkZones;
        set => SetProperty(ref _printEmptyWorkZones, value);
    }

    public bool RefreshBilling
    {
        get => _refreshBilling;
        set => SetProperty(ref _refreshBilling, value);
    }

    public bool RefreshCalculation
    {
        get => _refreshCalculation;
        set => SetProperty(ref _refreshCalculation, value);
    }

    public DelegateCommand SaveCommand { get; }

    public bool SingleWorkzonePrint
    {
        get => _singleWorkzonePrint;
        set => SetProperty(ref _singleWorkzonePrint, value);
    }

    /// <summary>
    /// The employees with a zone in the month, with the objects they work in.
    /// </summary>
    public IList<IWorkingEmployee> WorkingEmployees { get; private set; } = [];

    /// <summary>
    /// The month sums of the pages' staffed zones for the payroll, without header lines, so that the
    /// files of several months can be appended: one data line per zone and sum type valid in the
    /// month that has a value (company number; employee number; cost unit, the deviant one first;
    /// zone; wage type; days; hours; month), the wage type being the sum type's prefix followed by the
    /// zone's export special wage type unless that is to go into the metadata only, and the values
    /// negative for minus sums; and one metadata line per zone (company number; employee number;
    /// name; cost unit; object; zone; tax type; hourly rate; flat charge; special wage type; its
    /// metadata; month).
    /// </summary>
    public static (string csvString, string metaDataCsvString) CalculateCsvExport(List<PrintPageViewVM> pages, IDataService dataService, Action<double> progress)
    {
        var repository = dataService.DataRepository;
        var csv = new StringBuilder();
        var metaData = new StringBuilder();
        var zones = pages.SelectMany(p => new[] { p.Schedule1, p.Schedule2, p.Schedule3 }.Where(z => z is { IsEmpty: false }).Select(z => (Page: p, Zone: z))).ToList();

        for (var i = 0; i < zones.Count; i++)
        {
            var (page, zone) = zones[i];
            var settings = zone.ZoneScheduleSettings;
            var special = zone.ZoneSchedule.TY_S_ExportSpecialWageTypeID is { } id ? repository.TY_S_ExportSpecialWageTypes.GetValueOrDefault(id) : null;
            var month = new DateTime(page.Year, page.Month, 1);
            var costUnit = zone.ZoneSchedule.DeviantCostUnit ?? page.CostUnit;

            foreach (var sumType in repository.TY_S_SumTypes.Values.Where(x => x.ValueFrom <= month && (x.ValueTill == null || x.ValueTill >= month)).OrderBy(x => x.TY_S_SumTypeID))
            {
                // A sum reads "2TS / 16,50": day strokes, then hours.
                var values = settings.Sums.DisplaySums[sumType.TY_S_SumTypeID]?.Split(" / ");
                if (values == null)
                    continue;
                var sign = sumType.MinusValue ? "-" : "";
                var days = values.FirstOrDefault(x => x.EndsWith("TS"))?[..^2];
                var hours = values.FirstOrDefault(x => !x.EndsWith("TS"));
                csv.AppendLine(string.Join(";", page.CompanyNumber, settings.EmployeeNumber, costUnit, zone.ZoneNumber,
                    sumType.SumPrefix + (special is { SuffixOnlyInMetadata: false } ? special.SpecialWageType : ""),
                    days == null ? "" : sign + days, hours == null ? "" : sign + hours, $"{page.Month:00}/{page.Year}"));
            }

            metaData.AppendLine(string.Join(";", page.CompanyNumber, settings.EmployeeNumber, settings.Employee, costUnit, page.ObjectName, zone.ZoneNumber,
                settings.EmployeeTaxType, settings.HourlyRate, settings.FlatCharge, special?.SpecialWageType, special?.Metadata, $"{page.Month:00}/{page.Year}"));
            progress?.Invoke(Math.Round((i + 1) * 100d / zones.Count, 1));
        }

        return (csv.ToString(), metaData.ToString());
    }

    /// <summary>
    /// Rebuilds the employee list for the selected month and keeps the selection by employee ID.
    /// </summary>
    private void LoadEmployees()
    {
        if (!MonthSelectorVM.IsMonthSelected)
            return;

        DataService.SchedulingRepository.GetWorkingEmployeesInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, result =>
        {
            WorkingEmployees = result;
            var selectedIds = Employees.Where(x => x.IsSelected).Select(x => x.Employee.E_EmployeeID).ToHashSet();
            Employees.Clear();
            foreach (var employee in result.Select(x => x.E_EmployeeID).Distinct().Where(DataService.DataRepository.E_Employees.ContainsKey)
                                           .Select(x => DataService.DataRepository.E_Employees[x]).OrderBy(x => x.EmployeeNumber).ThenBy(x => x.LastName))
                Employees.Add(new EmployeeSelectionItem(employee) { IsSelected = selectedIds.Contains(employee.E_EmployeeID) });
        });
    }

    /// <summary>
    /// One print task per selected object, and per selected employee and object the employee works
    /// in (only the employee's zones), in batches of MaximumParallelQueryTasks; their pages in that
    /// order make the PDF. A refresh of billing or calculation writes to the database and makes no
    /// pages.
    /// </summary>
    private void Print()
    {
        PdfFile = null;
        var month = MonthSelectorVM.SelectedMonth.Month;
        var year = MonthSelectorVM.SelectedYear;
        var jobs = Objects.Where(x => x.IsSelected).Select(x => (ObjectID: x.ObjectID, EmployeeID: (int?)null))
                          .Concat(Employees.Where(x => x.IsSelected)
                                           .SelectMany(e => WorkingEmployees.Where(w => w.E_EmployeeID == e.Employee.E_EmployeeID).Select(w => (ObjectID: w.C_ObjectID, EmployeeID: (int?)w.E_EmployeeID))))
                          .Distinct().ToList();
        var messageID = DialogService.ShowDialog("Erstellen der Stundenlisten (dieser Vorgang kann länger dauern)").ID;

        TaskHelper.ExecuteAsync(() =>
        {
            var tasks = new List<PrintTask>();
            try
            {
                for (var index = 0; index < jobs.Count; index += TaskHelper.MaximumParallelQueryTasks)
                {
                    var batch = jobs.Skip(index).Take(TaskHelper.MaximumParallelQueryTasks)
                                    .Select((x, n) => PrintTask.Run(PrintEmptyWorkZones, SingleWorkzonePrint, RefreshBilling, RefreshCalculation, year, month, x.ObjectID, null, x.EmployeeID, index + n + 1, jobs.Count))
                                    .ToArray();
                    Task.WaitAll(batch);
                    tasks.AddRange(batch.Select(x => x.Result));
                }
            }
            catch (AggregateException e)
            {
                // The failed print task has logged its error; no file is made from partial data.
                MessageBox.Show("Fehler beim Erstellen der Stundenlisten: \r\n\r\n" + e.InnerException);
                return (File: null, Pages: 0);
            }

            var pages = tasks.SelectMany(x => x.ResultViewModels).ToList();
            return (File: pages.Count > 0 ? new PdfRenderer().Render(pages) : null, Pages: pages.Count);
        }, result =>
        {
            DialogService.HideDialog(messageID);
            PagesCount = result.Pages;
            PdfFile = result.File;
        });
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
            Title = "Bitte wählen Sie einen Speicherort für die Stundenlisten",
            DefaultExt = ".pdf"
        };

        if (saveFileDialog.ShowDialog() == true)
        {
            try
            {
                fileInfo.CopyTo(saveFileDialog.FileName, true);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "[SchedulingPrintViewVM] Could not save file");
                MessageBox.Show("Fehler beim Speichern: \r\n\r\n" + e);
            }
        }
    }
}
