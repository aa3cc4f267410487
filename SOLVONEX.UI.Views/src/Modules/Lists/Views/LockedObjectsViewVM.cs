/*
 * Lists the month schedules of the selected month for the sites returned by the parent's filter,
 * and locks all of them or only the selected ones after a confirmation dialog. While the view is
 * selected, the list reloads when the view becomes selected or when the month or division changes.
 * Loading runs as an async data-service operation and builds items from the repository cache.
 * Locking stamps each schedule and saves the changes. After a successful save, zone schedules of
 * the locked schedules that have a limitation date in the month are looked up and reported in a
 * warning. The search text only filters the collection's default view.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using Prism.Commands;
using Prism.Events;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SOLVONEX.UI.Views.Modules.Lists.Views.LockedObjects.Items;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    public class LockedObjectsViewVM : ListViewTypeVMBase
    {
        #region Member

        /// <summary>
        /// Backing field of SearchText; the setter re-applies the view filter before raising the
        /// change notification.
        /// </summary>
        private string _searchText;

        #endregion Member

        #region Constructors

        public LockedObjectsViewVM(ListsViewVM parent) : base(parent)
        {
               
        }

        #endregion Constructors

        #region Properties
        public DelegateCommand ApplyAllCommand { get; set; }

        public DelegateCommand ApplySelectedCommand { get; set; }
        public IDataService DataService => Parent.DataService;
        public ObservableCollection<LockedObjectItem> LockedObjects { get; set; }


        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnSearchTextChanged();

                RaisePropertyChanged("SearchText");
            }
        }

        #endregion Properties


        #region Command-Implementations

        /// <summary>
        /// Counts and locks every item in LockedObjects, including items the search filter
        /// currently hides, because the filter acts only on the view.
        /// </summary>
        private void ApplyAll()
        {
            if (MessageBox.Show($"Möchten Sie wirklich alle {LockedObjects.Count} Objekte sperren?", "Alle Objekte sperren", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                ApplyItems(true, LockedObjects);

            }
        }

        /// <summary>
        /// Copies the input to an array so it is enumerated once. Each schedule then gets the lock
        /// flag, the current time and the current user's id, and its item is refreshed. Schedule
        /// ids are gathered in a set only when locking, so a schedule appearing twice is checked
        /// once. When unlocking, the set stays empty and the limitation query matches nothing.
        /// </summary>
        public void ApplyItems(bool isLocked, IEnumerable<LockedObjectItem> itemsToBeApplied)
        {
            var itemArr = itemsToBeApplied.ToArray();
            var lockedSchedules = new HashSet<int>();
            foreach (var item in itemArr)
            {
                item.Schedule.IsLocked = isLocked;
                item.Schedule.H_LastUpdate = DateTime.Now;
                item.Schedule.H_LastUpdateTokenID = Parent.StatusService.CurrentUser.U_UserID;
                item.Refresh();

                if(isLocked)
                {
                    lockedSchedules.Add(item.Schedule.S_MonthScheduleID);
                }
            }

            // The limitation check runs only if the save reports success; on failure the changed
            // values stay on the in-memory schedules.
            DataService.SaveChanges((success) =>
            {
                if (success)
                {
                    CheckForLimitations(lockedSchedules.ToArray());
                }
            }, "Alle Änderungen speichern...", "SOLVONEX.UI.Views.Modules.Lists.Views.LockedObjectsViewVM.ApplyItems()");
        }

        /// <summary>
        /// The query looks for limitation dates in a half-open range that starts on the 1st of the
        /// selected month and ends before the 1st of the next month. For month 3, this means from
        /// the 1st of month 3 up to, but not including, the 1st of month 4.
        /// </summary>
        private void CheckForLimitations(int[] lockedMonthScheduleIds)
        {
            var year = MonthSelectorVM.SelectedYear;
            var month = MonthSelectorVM.SelectedMonth.Month;
            var first = new DateTime(year, month, 1);
            // Locking on the shared context keeps this query from running on it at the same time
            // as other async operations that lock it the same way.
            Parent.DataService.ExecuteAsyncOperation(ds =>
            {
                // Only zone schedules of a schedule just locked in the selected month whose
                // limitation date lies in that month are returned.
                lock (ds.Context)
                    return ds.Context.S_ZoneSchedules.Include(x => x.S_MonthSchedule)
                        .Where(x => x.S_MonthSchedule.Year == year && x.S_MonthSchedule.Month == month && x.LimitationDate >= first && x.LimitationDate < first.AddMonths(1) && lockedMonthScheduleIds.Contains(x.S_MonthScheduleID))
                        .ToList();
            }, (result) =>
            {
                // A failed query or an empty result shows nothing.
                if (result.IsSuccessful)
                {
                    if (result.Result.Any())
                    {
                        var limitedObject = result.Result
                            .Select(x =>
                            {
                                // Each row becomes "cost unit - name: R<zone number>: employee
                                // number - last name, first name: dd.MM.yyyy". Any lookup missing
                                // from the cache yields "???", and the Where below drops that row.
                                string cost = DataService.DataRepository.C_Objects.TryGetValue(x.S_MonthSchedule.C_ObjectID, out var cObj) ? $"{cObj.CostUnit} - {cObj.Name}" : "???";
                                string orga = DataService.DataRepository.C_WorkZones.TryGetValue(x.C_WorkZoneID, out var cWorkZone) ? $"R{cWorkZone.Number}" : "???";
                                // A limitation row without an assigned employee resolves to "???"
                                // and is skipped.
                                string emp = x.E_EmployeeID.HasValue && DataService.DataRepository.E_Employees.TryGetValue(x.E_EmployeeID.Value, out var cEmp) ? $"{cEmp.EmployeeNumber} - {cEmp.LastName}, {cEmp.FirstName}" : "???";
                                return $"{cost}: {orga}: {emp}: {x.LimitationDate:dd.MM.yyyy}";
                            })
                            .Where(x => !x.Contains("???"))
                            .OrderBy(x => x)
                            .ToArray();

                        // The warning appears only when at least one fully resolved row remains,
                        // listed in text order.
                        if (limitedObject.Any())
                        {
                            MessageBox.Show("Für folgende Kostenstellen liegt im aktuellen Monat eine Befristung vor: \r\n" + string.Join("\r\n", limitedObject), "ACHTUNG: Befristung im aktuellen Monat", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }



                    }
                }
            }, true, "Prüfe offene Befristungen im aktuellen Monat", "SOLVONEX.UI.Views.Modules.Lists.Views.LockedObjectsViewVM.CheckForLimitations()");
        }

        /// <summary>
        /// Selection is read from the whole collection, so selected items hidden by the search
        /// filter are locked too.
        /// </summary>
        private void ApplySelected()
        {
            var itemArr = this.LockedObjects.Where(x => x.IsSelected).ToList();

            if (MessageBox.Show($"Möchten Sie wirklich alle {itemArr.Count} ausgewählten Objekte sperren?", "Ausgewählte Objekte sperren", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                ApplyItems(true, itemArr);
            }
        }


        /// <summary>
        /// Needs at least one item, an access level other than read-only, and write access.
        /// </summary>
        private bool CanApplyAll()
        {
            return LockedObjects.Any() && Parent.UserAccessLevel != UserAccessLevel.ReadOnly && Parent.HasUserWriteAccess;
        }

        private bool CanApplySelected()
        {
            // Same rights as CanApplyAll, but needs at least one selected item.
            return LockedObjects.Any(x => x.IsSelected) && Parent.UserAccessLevel != UserAccessLevel.ReadOnly && Parent.HasUserWriteAccess;
        }

        #endregion Command-Methods

        #region Methods

        /// <summary>
        /// Creates the collection and both commands. Their enabled state is re-evaluated after each
        /// reload.
        /// </summary>
        protected override void Initialize()
        {
            this.LockedObjects = new ObservableCollection<LockedObjectItem>();
            ApplySelectedCommand = new DelegateCommand(ApplySelected, CanApplySelected);
            ApplyAllCommand = new DelegateCommand(ApplyAll, CanApplyAll);
        }


        private void LoadData()
        {
             // Loading is skipped while the view is not selected.
             if(this.IsSelected)
             {
                ReloadObjects();
             }
        }

        protected virtual void OnSearchTextChanged()
        {
            // An empty or whitespace-only search removes the filter and shows every item.
            if (string.IsNullOrWhiteSpace(this.SearchText))
            {
                CollectionViewSource.GetDefaultView(this.LockedObjects).Filter = null; // Clear the filter if the search text is empty
                return;
            }

            // The text is lowercased and trimmed once. An item matches when its lowercased name,
            // or the string form of its cost unit, contains it.
            var searchText = this.SearchText.ToLower().Trim();
            CollectionViewSource.GetDefaultView(this.LockedObjects).Filter = item =>
                {
                    var obj = (LockedObjectItem)item;
                    return obj.Object.Name.ToLower().Contains(searchText) || obj.Object.CostUnit.ToString().Contains(searchText);
                };
        }

        #endregion Methods


        #region Overrides

        /// <summary>
        /// Selecting the view loads the list for the current month and filters.
        /// </summary>
        public override void OnSelected()
        {
            LoadData();
        }

        /// <summary>
        /// A division change reloads, but only while the view is selected.
        /// </summary>
        protected override void OnSelectedDevisionManagerChanged()
        {
            ReloadObjects();
        }

        /// <summary>
        /// A month change reloads, but only while the view is selected.
        /// </summary>
        protected override void OnSelectedMonthChanged()
        {
            ReloadObjects();
        }

        private void ReloadObjects()
        {
            if (IsSelected)
            {
                // Year, month and the filtered site ids are read before the async call, so the
                // background query uses the values current at the moment of the call.
                int year = MonthSelectorVM.SelectedYear;
                int month = MonthSelectorVM.SelectedMonth.Month;

                // The first day of the month carries year and month into the items.
                DateTime beginTime = new DateTime(year, month, 1);

                var objects = Parent.GetFilteredObjects();
                var repository = DataService.DataRepository;

                Parent.DataService.ExecuteAsyncOperation(ds =>
                {
                    // The month schedules of the chosen month on the filtered sites, each with its
                    // site and company from the cache; a site the cache does not know is left out.
                    List<S_MonthSchedules> schedules;
                    lock (ds.Context)
                        schedules = ds.Context.S_MonthSchedules.Where(x => x.Year == year && x.Month == month && objects.Contains(x.C_ObjectID)).ToList();

                    return (from sObj in schedules
                            where repository.C_Objects.ContainsKey(sObj.C_ObjectID)
                            let cObj = repository.C_Objects[sObj.C_ObjectID]
                            where repository.C_Companies.ContainsKey(cObj.C_CompanyID)
                            select new LockedObjectItem(this)
                            {
                                Object = cObj,
                                Company = repository.C_Companies[cObj.C_CompanyID],
                                Schedule = sObj,
                                CurrentMonth = beginTime
                            })
                            .ToList();

                }, (result) =>
                {
                    // The old items are removed before the new ones are added. The new items are
                    // sorted by company number, then by cost unit.
                    this.LockedObjects.Clear();

                    if (result.Result.Any())
                    {
                        foreach (var item in result.Result.OrderBy(x => x.Company.CompanyNumber).ThenBy(x => x.Object.CostUnit).ToList())
                        {
                            this.LockedObjects.Add(item);
                        }
                    }
                    // Both commands re-check their can-execute state, since the item count and
                    // selection may have changed.
                    ApplyAllCommand.RaiseCanExecuteChanged();
                    ApplySelectedCommand.RaiseCanExecuteChanged();
                }, true, "Laden der Objekte", "SOLVONEX.UI.Views.Modules.Lists.Views.LockedObjectsViewVM.ReloadObjects()");
            }
        }
        #endregion Overrides

    }
}
