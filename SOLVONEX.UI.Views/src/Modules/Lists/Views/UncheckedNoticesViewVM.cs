using Prism.Commands;

using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.UncheckedNotices.Items;

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using SOLVONEX.SharedLibrary.Helper;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// ViewModel for the UncheckedNotices view
    /// </summary>
    public class UncheckedNoticesViewVM : ListViewTypeVMBase
    {
        private string _searchText;

        /// <summary>
        /// Holds one item per zone schedule of the selected month whose notes are not blank, sorted
        /// by cost unit, object name and work-zone number.
        /// </summary>
        public ObservableCollection<UncheckedNoticeItem> UnchekedNoticesItems { get; } = new ObservableCollection<UncheckedNoticeItem>();

        public UncheckedNoticesViewVM(ListsViewVM parent)
             : base(parent)
        {
        }

        #region Properties
        /// <summary>
        /// Command to execute change all notes
        /// </summary>
        public DelegateCommand<string> ApplyAllCommand { get; set; }
       
        /// <summary>
        /// Every save and load goes through the parent's data service, so this view model keeps no
        /// repository of its own.
        /// </summary>
        private IDataService DataService => Parent.DataService;

        /// <summary>
        /// Command to execute delete all
        /// </summary>
        public DelegateCommand DeleteAllCommand { get; private set; }

        
        /// <summary>
        /// Command to execute delete all selected
        /// </summary>
        public DelegateCommand DeleteSelectedCommand { get; private set; }
        /// <summary>
        /// The Text to filter the view
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;

                // The filter is rebuilt before the change is raised, so bindings reading
                // SearchText already see the filtered view.
                OnSearchTextChanged();
                RaisePropertyChanged(nameof(SearchText));
            }
        }
        #endregion Properties

        #region Functions

        /// <summary>
        /// Handles changing the notes for the given items (for next month)
        /// </summary>
        /// <param name="uncheckedNoticeItems">The items to change</param>
        public void ApplyNextMonth(UncheckedNoticeItem[] uncheckedNoticeItems, bool notesApplyNextMonth)
        {
            // Sets both the stored schedule and the item's own flag, so the item's change handler
            // finds them equal and does not save a second time.
            foreach (UncheckedNoticeItem item in uncheckedNoticeItems.ToArray())
            {
                item.S_ZoneSchedules.NotesApplyNextMonth = notesApplyNextMonth;
                item.NotesApplyNextMonth = notesApplyNextMonth;

                item.S_ZoneSchedules.H_LastUpdate = DateTime.Now;
                // Marks every changed schedule with the current user, who then shows as the last
                // editor in each item's update token.
                item.S_ZoneSchedules.H_LastUpdateTokenID = Parent.StatusService.CurrentUser.U_UserID;
            }

            // A single save covers all changed items; an empty array still triggers the call.
            DataService.SaveChanges(null, "Alle Änderungen speichern...", $"{nameof(SOLVONEX)}.{nameof(UI)}.{nameof(Views)}.{nameof(Modules)}." +
                $"{nameof(Lists)}.{nameof(Views)}.{nameof(UncheckedNoticesViewVM)}.{nameof(ApplyNextMonth)}()");
        }

        /// <summary>
        /// Handles deleting the  given items
        /// </summary>
        /// <param name="itemsToBeDeleted">The ordered to be deleted</param>
        public void DeleteItems(IEnumerable<UncheckedNoticeItem> itemsToBeDeleted)
        {
            // The copy lets the loop remove items from UnchekedNoticesItems even when that same
            // collection is passed in, as DeleteAll does.
            foreach (UncheckedNoticeItem item in itemsToBeDeleted.ToArray())
            {
                // Deleting only clears the note text; the schedule itself stays and is saved with
                // its notes set to null.
                item.S_ZoneSchedules.Notes = null;
                item.S_ZoneSchedules.H_LastUpdate = DateTime.Now;
                item.S_ZoneSchedules.H_LastUpdateTokenID = Parent.StatusService.CurrentUser.U_UserID;

                // Detaching the parent keeps the removed item from reaching back into this view
                // model through its commands.
                item.Parent = null;

                UnchekedNoticesItems.Remove(item);
            }

            DataService.SaveChanges(null, "Alle Änderungen speichern...", $"{nameof(SOLVONEX)}.{nameof(UI)}.{nameof(Views)}.{nameof(Modules)}." +
                $"{nameof(Lists)}.{nameof(Views)}.{nameof(UncheckedNoticesViewVM)}.{nameof(DeleteItems)}()");
        }
        /// <summary>
        /// Handles the change events when this tab is selected
        /// </summary>
        public override void OnSelected()
        {
            LoadData();
        }
        /// <summary>
        /// Initializes the class
        /// </summary>
        protected override void Initialize()
        {
            // Commands are created here and not in the constructor, so the first reload may raise
            // CanExecuteChanged on them.
            DeleteSelectedCommand = new DelegateCommand(DeleteSelected, CanDeleteSelected);
            DeleteAllCommand = new DelegateCommand(DeleteAll, CanDeleteAll);
            ApplyAllCommand = new DelegateCommand<string>(ApplyAll, CanApplyAll);
        }

        /// <summary>
        /// Called after the <see cref="ListViewTypeVMBase.SelectedDevisionManager"/> property changes
        /// </summary>
        protected override void OnSelectedDevisionManagerChanged()
        {
            ReloadObjects();
        }
        /// <summary>
        /// Handles changes after the month property was changed
        /// </summary>
        protected override void OnSelectedMonthChanged()
        {
            ReloadObjects();
        }

        /// <summary>
        /// Handles changes after the year property was changed
        /// </summary>
        protected override void OnSelectedYearChanged()
        {
            ReloadObjects();
        }

       

        /// <summary>
        /// Applies the command for all items
        /// </summary>
        /// <param name="commandParameter">The value to be applied</param>
        private void ApplyAll(string commandParameter)
        {
            // The parameter must be "True" or "False" in any letter case; any other text makes
            // bool.Parse throw before the dialog opens.
            bool apply = bool.Parse(commandParameter);

            // The count is taken from the whole collection, not from the filtered view, so hidden
            // items are changed as well.
            if (MessageBox.Show($"Möchten Sie wirklich alle {UnchekedNoticesItems.Count} Notizen im Folgemonat " +
                 $"{(apply ? "" : "NICHT ")}übernehmen?", "Alle Notizen übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                ApplyNextMonth(UnchekedNoticesItems.ToArray(), apply);
            }
        }
        /// <summary>
        /// Determines if the apply all command can be executed
        /// </summary>
        /// <param name="commandParameter">The command paramewter</param>
        /// <returns>True if item exist otherwise false</returns>
        private bool CanApplyAll(string commandParameter)
        {
            // Unlike the delete commands, this check has no separate guest test and relies only on
            // write access.
            return HasUserWriteAccess && UnchekedNoticesItems.Any();
        }


        /// <summary>
        /// Determines if the command can be executed
        /// </summary>
        /// <returns>True, if the command can be executed, otherwise false</returns>
        private bool CanDeleteAll()
        {
            // Requires at least one item, a non-guest user and write access.
            return UnchekedNoticesItems.Any()
                && Parent.UserAccessLevel != UserAccessLevel.ReadOnly
                && Parent.HasUserWriteAccess;
        }

        /// <summary>
        /// Determines if the command can be executed
        /// </summary>
        /// <returns>True, if the command can be executed, otherwise false</returns>
        private bool CanDeleteSelected()
        {
            // Re-evaluated by each item's IsSelected setter, so it turns on as soon as one item is
            // ticked.
            return UnchekedNoticesItems.Any(x => x.IsSelected)
                && Parent.UserAccessLevel != UserAccessLevel.ReadOnly
                 && Parent.HasUserWriteAccess;
        }

        /// <summary>
        /// Deletes (empties) all search results
        /// </summary>
        private void DeleteAll()
        {
            // Works on every loaded item, including those hidden by the search filter.
            if (MessageBox.Show($"Möchten Sie wirklich alle {UnchekedNoticesItems.Count} Notizen löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Alle Notizen löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                DeleteItems(UnchekedNoticesItems);
            }
        }
        /// <summary>
        /// Deletes (empties) all selected search results
        /// </summary>
        private void DeleteSelected()
        {
            // The selection is copied first so the count shown matches exactly the items removed
            // afterwards.
            ICollection<UncheckedNoticeItem> itemsToBeDeleted = UnchekedNoticesItems.Where(x => x.IsSelected).ToList();

            if (MessageBox.Show($"Möchten Sie wirklich alle {itemsToBeDeleted.Count} ausgewählten Notizen löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Markierte Notizen löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                DeleteItems(itemsToBeDeleted);
            }
        }

        private void LoadData()
        {
            // Data is only loaded for the visible tab; changes of month, year or manager on a
            // hidden tab are picked up on the next selection.
            if (IsSelected)
            {
                ReloadObjects();
            }
        }
        /// <summary>
        /// Handles the change events of the search text
        /// </summary>
        private void OnSearchTextChanged()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                // A blank or whitespace-only search removes the filter and shows every item.
                CollectionViewSource.GetDefaultView(UnchekedNoticesItems).Filter = null;
            }
            else
            {
                // The text is lowered and trimmed once here and captured by the filter, so later
                // edits need a new filter.
                string searchText = SearchText.ToLower().Trim();

                CollectionViewSource.GetDefaultView(UnchekedNoticesItems).Filter = delegate (object item)
                {
                    UncheckedNoticeItem uncheckedNoticeItem = (UncheckedNoticeItem)item;

                    // Matches by object name, cost unit as text or note text. For example "12"
                    // matches cost unit 4120 and a note containing "12". Cost units are not
                    // lowered, so only their plain text form is compared.
                    return uncheckedNoticeItem.C_Object.Name.ToLower().Contains(searchText)
                       || uncheckedNoticeItem.C_Object.CostUnit.ToString().Contains(searchText)
                       || uncheckedNoticeItem.Notice.ToLower().Contains(searchText);
                };
            }
        }

        /// <summary>
        /// Reloads the searched cost units
        /// </summary>
        private void ReloadObjects()
        {
            if (IsSelected)
            {
                int year = MonthSelectorVM.SelectedYear;
                int month = MonthSelectorVM.SelectedMonth.Month;

                // The first day carries year and month into the items.
                DateTime beginTime = new DateTime(year, month, 1);
                var objects = Parent.GetFilteredObjects();

                // The query runs in the background; the second callback fills the collection, and
                // the flag and texts are handed to the data service.
                Parent.DataService.ExecuteAsyncOperation((dataServive) =>
                {
                    // The zone schedules of the month on the filtered sites, with their zone and site.
                    List<SOLVONEX.Modules.DataModel.S_ZoneSchedules> schedules;
                    lock (dataServive.Context)
                        schedules = dataServive.Context.S_ZoneSchedules.Include(x => x.C_WorkZone).ThenInclude(x => x.C_Object)
                            .Where(x => x.Notes != null && x.S_MonthSchedule.Year == year && x.S_MonthSchedule.Month == month && objects.Contains(x.S_MonthSchedule.C_ObjectID))
                            .ToList();

                    var uncheckedNotices = schedules
                   .Where(x => !string.IsNullOrWhiteSpace(x.Notes))
                   .Select(schedule => new UncheckedNoticeItem(this)
                   {
                       Employee = Parent.DataService.DataRepository.E_Employees
                       .TryGetValue(schedule.E_EmployeeID ?? default, out SOLVONEX.Modules.DataModel.E_Employees employee) ? employee : default,
                       UpdateUser = schedule.H_LastUpdateTokenID != null && Parent.DataService.DataRepository.U_Users.ContainsKey(schedule.H_LastUpdateTokenID.Value)
                       ? Parent.DataService.DataRepository.U_Users[schedule.H_LastUpdateTokenID.Value]
                       : default,
                       S_ZoneSchedules = schedule,
                       NotesApplyNextMonth = schedule.NotesApplyNextMonth,
                       C_WorkZones = schedule.C_WorkZone,
                       C_Object = schedule.C_WorkZone.C_Object,
                       CurrentMonth = beginTime
                   })
                   .ToList();

                    return uncheckedNotices;
                }, (result) =>
                {
                    // The old list is cleared even when nothing is found, so an empty month shows
                    // an empty list.
                    UnchekedNoticesItems.Clear();

                    if (result.Result.Any())
                    {
                        // Padding the zone number to five digits makes "7" sort before "12";
                        // numbers longer than five characters stay unpadded and sort as text.
                        foreach (UncheckedNoticeItem item in result.Result.OrderBy(x => x.C_Object.CostUnit).ThenBy(x => x.C_Object.Name)
                            .ThenBy(x => x.C_WorkZones.Number.PadLeft(5, '0')).ToList())
                        {
                            UnchekedNoticesItems.Add(item);
                        }
                    }

                    // Item count changed, so every list command must re-check whether it may run.
                    ApplyAllCommand.RaiseCanExecuteChanged();
                    DeleteAllCommand.RaiseCanExecuteChanged();
                    DeleteSelectedCommand.RaiseCanExecuteChanged();
                }, true, "Laden der Notizen", $"{nameof(SOLVONEX)}.{nameof(UI)}.{nameof(Views)}.{nameof(Modules)}." +
                $"{nameof(Lists)}.{nameof(Views)}.{nameof(UncheckedNoticesViewVM)}.{nameof(ReloadObjects)}()");
            }
        }

        #endregion Functions
    }
}
