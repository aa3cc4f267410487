using Microsoft.Win32;
using Prism.Commands;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.ExportEmployeesWithoutWorkOrDeviations.Items;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// The employees planned on a filtered site in the selected month who have no day in that month,
    /// on any site, with productive hours or a deviation (absence); the list goes out as a
    /// semicolon-separated file.
    /// </summary>
    public class ExportEmployeesWithoutWorkOrDeviationsViewVM : ListViewTypeVMBase
    {
        public ExportEmployeesWithoutWorkOrDeviationsViewVM(ListsViewVM parent) : base(parent)
        {
        }

        public IDataService DataService => Parent.DataService;
        public ObservableCollection<ZoneScheduleWithoutWorkOrDeviationItem> Employees { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// The export's lines: a header, then one line per listed employee.
        /// </summary>
        public List<string> CreateExportData()
        {
            // Only the personnel number and the names, separated by semicolons.
            return Employees.Select(x => $"{x.E_Employee.EmployeeNumber};{x.E_Employee.LastName};{x.E_Employee.FirstName}")
                            .Prepend("Personalnummer;Name;Vorname")
                            .ToList();
        }

        public override void OnSelected() => ReloadItems();

        protected override void Initialize()
        {
            Employees = [];
            // Enabled only while employees are listed; ReloadItems raises the change.
            ExportCommand = new DelegateCommand(Export, () => Employees.Any());
        }

        protected override void OnSelectedDevisionManagerChanged() => ReloadItems();

        protected override void OnSelectedMonthChanged() => ReloadItems();

        protected override void OnSelectedYearChanged() => ReloadItems();

        private void Export()
        {
            var dialog = new SaveFileDialog()
            {
                FileName = $"{DateTime.Now:yyyy-MM-dd_HH-mm}_Mitarbeiter_ohne_Fehl-Produktivzeiten_{MonthSelectorVM.SelectedYear}-{MonthSelectorVM.SelectedMonth.Month}.csv",
                DefaultExt = "csv",
                Filter = "CSV|*.csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Title = "Bitte wählen Sie den Speicherort und den Dateinamen für die Export-Datei"
            };
            if (dialog.ShowDialog() == true)
                File.WriteAllLines(dialog.FileName, CreateExportData(), Encoding.UTF8);
        }

        private void ReloadItems()
        {
            // Skipped while the tab is hidden or no month is chosen; OnSelected reloads later.
            if (!IsSelected || !MonthSelectorVM.IsMonthSelected)
                return;

            var current = MonthSelectorVM.FirstDayOfMonth;
            var objects = Parent.GetFilteredObjects();
            var repository = DataService.DataRepository;

            DataService.ExecuteAsyncOperation(ds =>
            {
                lock (ds.Context)
                {
                    // All staffed zone schedules of the month on any site. The site filter decides
                    // only who is listed, not where work or deviations are looked for.
                    var zones = ds.Context.S_ZoneSchedules.Where(x => x.E_EmployeeID != null && x.S_MonthSchedule.Year == current.Year && x.S_MonthSchedule.Month == current.Month);
                    // Distinct tests each employee once. An employee drops out if any of their
                    // schedules this month has a day with target hours above 0 or a deviation.
                    return zones.Where(x => objects.Contains(x.S_MonthSchedule.C_ObjectID))
                                .Select(x => x.E_EmployeeID.Value)
                                .Distinct()
                                .Where(id => !zones.Any(x => x.E_EmployeeID == id && x.S_DaySchedules.Any(d => d.HoursTarget > 0 || d.TY_S_HoursRealDeviationID != null)))
                                .ToList();
                }
            }, result =>
            {
                Employees.Clear();
                // IDs the employee cache lacks are skipped; the rest are sorted by last name, then
                // first name.
                foreach (var employee in result.Result.Where(repository.E_Employees.ContainsKey).Select(x => repository.E_Employees[x])
                                                      .OrderBy(x => x.LastName).ThenBy(x => x.FirstName))
                    Employees.Add(new ZoneScheduleWithoutWorkOrDeviationItem(this, employee));

                ExportCommand.RaiseCanExecuteChanged();
            }, true, "Laden der Mitarbeiter ohne Fehl-/Produktivzeiten", "SOLVONEX.UI.Views.Modules.Lists.Views.ExportEmployeesWithoutWorkOrDeviationsViewVM.ReloadItems()");
        }
    }
}
