using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using Prism.Commands;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.ExportCostUnitZeroCheck.Items;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// The staffed zone schedules of the selected month on the filtered sites that book on cost unit
    /// 0 (the zone's deviant cost unit, or else the site's). A row takes a deviant cost unit; the
    /// list goes out as a semicolon-separated file.
    /// </summary>
    public class ExportCostUnitZeroCheckViewVM : ListViewTypeVMBase
    {
        public ExportCostUnitZeroCheckViewVM(ListsViewVM parent) : base(parent)
        {
        }

        public ObservableCollection<CostUnitZeroItem> CostUnitZeroItems { get; private set; }
        public IDataService DataService => Parent.DataService;
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// Writes the edited deviant cost unit of each row into its zone schedule and saves.
        /// </summary>
        public void ApplyItems(CostUnitZeroItem[] items)
        {
            // Each row's edited value goes into its entity with the edit stamp. A null value
            // clears the deviant cost unit, so the site's cost unit applies again.
            foreach (var item in items)
                (item.S_ZoneSchedules.DeviantCostUnit, item.S_ZoneSchedules.H_LastUpdate, item.S_ZoneSchedules.H_LastUpdateTokenID, item.UpdateUser) =
                    (item.DeviantCostUnit, DateTime.Now, CurrentUser.U_UserID, CurrentUser);

            // The callback ignores the saved flag, so the row commands are re-evaluated whether or
            // not saving succeeded.
            DataService.SaveChanges(saved =>
            {
                foreach (var item in items)
                    item.ApplyItemCommand.RaiseCanExecuteChanged();
            }, "Kostenstellen speichern...", "SOLVONEX.UI.Views.Modules.Lists.Views.ExportCostUnitZeroCheckViewVM.ApplyItems()");
        }

        /// <summary>
        /// The export's lines: a header, then one line per listed row.
        /// </summary>
        public List<string> CreateExportData()
        {
            // The last column is the stored deviant cost unit, so an edit not yet applied does not
            // show. A missing employee leaves both name fields empty.
            return CostUnitZeroItems.Select(x => $"{x.C_Object.CostUnit};{x.C_Object.Name};{x.C_WorkZones.Number};{x.EmployeeNumber};{x.Employee?.LastName};{x.Employee?.FirstName};{x.S_ZoneSchedules.DeviantCostUnit}")
                                    .Prepend("Kostenstelle;Objekt;Revier;Personalnummer;Name;Vorname;Abweichende Kostenstelle")
                                    .ToList();
        }

        public override void OnSelected() => ReloadItems();

        protected override void Initialize()
        {
            CostUnitZeroItems = [];
            // Export is enabled only while the list has rows; ReloadItems raises the change after
            // each load.
            ExportCommand = new DelegateCommand(Export, () => CostUnitZeroItems.Any());
        }

        protected override void OnSelectedDevisionManagerChanged() => ReloadItems();

        protected override void OnSelectedMonthChanged() => ReloadItems();

        protected override void OnSelectedYearChanged() => ReloadItems();

        private void Export()
        {
            var dialog = new SaveFileDialog()
            {
                FileName = $"{DateTime.Now:yyyy-MM-dd_HH-mm}_Kostenstelle_0_{MonthSelectorVM.SelectedYear}-{MonthSelectorVM.SelectedMonth.Month}.csv",
                DefaultExt = "csv",
                Filter = "CSV|*.csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Title = "Bitte wählen Sie den Speicherort und den Dateinamen für die Export-Datei"
            };
            // ShowDialog returns a nullable bool, and only an explicit true writes. Encoding.UTF8
            // puts a byte order mark at the start of the file.
            if (dialog.ShowDialog() == true)
                File.WriteAllLines(dialog.FileName, CreateExportData(), Encoding.UTF8);
        }

        private void ReloadItems()
        {
            // Reloads while the tab is hidden or before a month is chosen are dropped; OnSelected
            // reloads once the tab is shown.
            if (!IsSelected || !MonthSelectorVM.IsMonthSelected)
                return;

            // Month, sites and cache are read here, before the async operation, so the query uses
            // the values current at the call.
            var current = MonthSelectorVM.FirstDayOfMonth;
            var objects = Parent.GetFilteredObjects();
            var repository = DataService.DataRepository;

            DataService.ExecuteAsyncOperation(ds =>
            {
                // The query holds the context's lock while it runs. A zone's own deviant cost unit
                // wins over the site's, so a deviant 0 is listed even on a site with another cost
                // unit.
                lock (ds.Context)
                    return ds.Context.S_ZoneSchedules.Include(x => x.C_WorkZone).Include(x => x.S_MonthSchedule).ThenInclude(x => x.C_Object)
                                     .Where(x => x.E_EmployeeID != null && x.S_MonthSchedule.Year == current.Year && x.S_MonthSchedule.Month == current.Month &&
                                                 objects.Contains(x.S_MonthSchedule.C_ObjectID) && (x.DeviantCostUnit ?? x.S_MonthSchedule.C_Object.CostUnit) == 0)
                                     .ToList();
            }, result =>
            {
                CostUnitZeroItems.Clear();
                // Zone numbers are strings, and padding them to five digits makes "2" ("00002")
                // sort before "10" ("00010").
                foreach (var schedule in result.Result.OrderBy(x => x.S_MonthSchedule.C_Object.Name).ThenBy(x => x.C_WorkZone.Number.PadLeft(5, '0')))
                {
                    // Employee and last-change user come from the cache; one it lacks leaves the
                    // field null instead of failing.
                    CostUnitZeroItems.Add(new CostUnitZeroItem(this)
                    {
                        C_Object = schedule.S_MonthSchedule.C_Object,
                        C_WorkZones = schedule.C_WorkZone,
                        CurrentMonth = current,
                        Employee = repository.E_Employees.TryGetValue(schedule.E_EmployeeID.Value, out var employee) ? employee : null,
                        UpdateUser = schedule.H_LastUpdateTokenID is int user && repository.U_Users.TryGetValue(user, out var updateUser) ? updateUser : null,
                        S_ZoneSchedules = schedule,
                        DeviantCostUnit = schedule.DeviantCostUnit
                    });
                }

                // The list was replaced, so the Export state may have changed.
                ExportCommand.RaiseCanExecuteChanged();
            }, true, "Laden der Stundenlisten mit Kostenstelle 0", "SOLVONEX.UI.Views.Modules.Lists.Views.ExportCostUnitZeroCheckViewVM.ReloadItems()");
        }
    }
}
