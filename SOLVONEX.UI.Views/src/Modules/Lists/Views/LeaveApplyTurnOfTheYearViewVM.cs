using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.LeaveApplyTurnOfTheYear.Items;
using System.Collections.ObjectModel;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// Leave at the turn of the year: pairs each staffed January zone schedule of the selected year
    /// with the December one of the same work zone and employee, whose remaining leave the row
    /// suggests as the previous year's leave.
    /// </summary>
    public class LeaveApplyTurnOfTheYearViewVM : ListViewTypeVMBase
    {
        public LeaveApplyTurnOfTheYearViewVM(ListsViewVM parent) : base(parent)
        {
        }

        public DelegateCommand ApplySelectedCommand { get; private set; }
        public IDataService DataService => Parent.DataService;
        public ObservableCollection<LeaveApplyTurnOfTheYearItem> LeaveApplyItems { get; private set; }

        /// <summary>
        /// Writes the values a row suggests (or the user entered) into January; an empty value
        /// leaves the stored one as it is.
        /// </summary>
        public void ApplyItems(IEnumerable<LeaveApplyTurnOfTheYearItem> items)
        {
            // Taken once so that the rows written are the same ones refreshed after saving, even
            // if a lazy query is passed in.
            var itemArr = items.ToArray();
            foreach (var item in itemArr)
            {
                var zone = item.CurrentZoneSchedule;
                // Each value is written only when set, but every row gets the edit stamp, even one
                // with nothing to write.
                if (item.ToBeAppliedLeavePreviousYear.HasValue)
                    zone.LeavePreviousYear = item.ToBeAppliedLeavePreviousYear;
                if (item.ToBeAppliedLeaveEntitlement.HasValue)
                    zone.LeaveEntitlement = item.ToBeAppliedLeaveEntitlement;
                (zone.H_LastUpdate, zone.H_LastUpdateTokenID) = (DateTime.Now, CurrentUser.U_UserID);
            }

            DataService.SaveChanges(saved =>
            {
                // Rows are refreshed only after a successful save.
                if (saved)
                    foreach (var item in itemArr)
                        item.Refresh();
            }, "Urlaub übernehmen...", "SOLVONEX.UI.Views.Modules.Lists.Views.LeaveApplyTurnOfTheYearViewVM.ApplyItems()");
        }

        public override void OnSelected() => ReloadItems();

        protected override void Initialize()
        {
            LeaveApplyItems = [];
            // Needs write access and at least one selected row.
            ApplySelectedCommand = new DelegateCommand(ApplySelected, () => HasUserWriteAccess && LeaveApplyItems.Any(x => x.IsSelected));
        }

        protected override void OnSelectedDevisionManagerChanged() => ReloadItems();

        protected override void OnSelectedYearChanged() => ReloadItems();

        private void ApplySelected()
        {
            var selected = LeaveApplyItems.Where(x => x.IsSelected).ToArray();
            // Nothing is written unless the user confirms with OK, which is also the default
            // button.
            if (MessageBox.Show($"Möchten Sie den Urlaub von {selected.Length} ausgewählten Arbeitnehmern wirklich übernehmen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Urlaub übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
                ApplyItems(selected);
        }

        private void ReloadItems()
        {
            // Only the year matters here; a year of 0 means none is chosen yet.
            if (!IsSelected || MonthSelectorVM.SelectedYear == 0)
                return;

            var year = MonthSelectorVM.SelectedYear;
            var objects = Parent.GetFilteredObjects();
            var repository = DataService.DataRepository;

            DataService.ExecuteAsyncOperation(ds =>
            {
                // January of the chosen year and December of the year before, loaded in one query:
                // for 2024 that is 2024-01 and 2023-12.
                lock (ds.Context)
                    return ds.Context.S_ZoneSchedules.Include(x => x.S_MonthSchedule)
                                     .Where(x => x.E_EmployeeID != null && objects.Contains(x.S_MonthSchedule.C_ObjectID) &&
                                                 ((x.S_MonthSchedule.Year == year && x.S_MonthSchedule.Month == 1) || (x.S_MonthSchedule.Year == year - 1 && x.S_MonthSchedule.Month == 12)))
                                     .ToList();
            }, result =>
            {
                var december = result.Result.Where(x => x.S_MonthSchedule.Month == 12).ToList();
                var items = new List<LeaveApplyTurnOfTheYearItem>();
                // The row reads site, zone and employee from the cache, so January rows it does not
                // know are left out.
                foreach (var january in result.Result.Where(x => x.S_MonthSchedule.Month == 1 && repository.E_Employees.ContainsKey(x.E_EmployeeID.Value) &&
                                                                 repository.C_Objects.ContainsKey(x.S_MonthSchedule.C_ObjectID) && repository.C_WorkZones.ContainsKey(x.C_WorkZoneID)))
                {
                    // Pairs on the same work zone and employee; the first match wins. A January
                    // schedule without a December partner gets no row.
                    var previous = december.FirstOrDefault(x => x.C_WorkZoneID == january.C_WorkZoneID && x.E_EmployeeID == january.E_EmployeeID);
                    if (previous != null)
                        items.Add(new LeaveApplyTurnOfTheYearItem(this, january, previous));
                }

                LeaveApplyItems.Clear();
                // Sorted by the site's cost unit, then by the zone number padded to five digits,
                // so "2" comes before "10".
                foreach (var item in items.OrderBy(x => x.C_Object.CostUnit).ThenBy(x => x.C_WorkZones.Number.PadLeft(5, '0')))
                    LeaveApplyItems.Add(item);
                ApplySelectedCommand.RaiseCanExecuteChanged();
            }, true, "Laden der Urlaubsdaten", "SOLVONEX.UI.Views.Modules.Lists.Views.LeaveApplyTurnOfTheYearViewVM.ReloadItems()");
        }
    }
}
