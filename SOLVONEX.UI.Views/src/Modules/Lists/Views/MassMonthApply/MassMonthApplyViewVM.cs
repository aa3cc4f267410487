using Prism.Commands;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApply.Items;
using System.Collections.ObjectModel;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// Carries month schedules into the following month ("Massen-Datenübernahme Folgemonat") for the
    /// filtered sites: a missing month is created first, then every zone takes over staff, settings
    /// and weekday times of the zone of the same work zone, as the scheduling view's "Datenübernahme
    /// Vormonat" does for one site.
    /// </summary>
    public class MassMonthApplyViewVM : ListViewTypeVMBase
    {
        public MassMonthApplyViewVM(ListsViewVM parent) : base(parent)
        {
        }

        public DelegateCommand ApplyAllCommand { get; private set; }
        public DelegateCommand ApplySelectedCommand { get; private set; }
        public IDataService DataService => Parent.DataService;
        public ObservableCollection<MassApplyItem> MassApplyItems { get; private set; }

        /// <summary>
        /// Copies the staff and settings of a zone into the same zone of another month. The employee is
        /// the one the caller found for the source zone (null when it no longer exists). Leave balances
        /// and calculated pay stay with their month; notes travel only when marked for the next month.
        /// </summary>
        public static void ApplyZoneSchedule(S_ZoneSchedules source, S_ZoneSchedules target, E_Employees? employee)
        {
            target.E_EmployeeID = employee?.E_EmployeeID;
            target.HoursTarget = source.HoursTarget;
            target.HourlyRate = source.HourlyRate;
            target.TY_S_EmployeeTaxTypeID = source.TY_S_EmployeeTaxTypeID;
            target.LimitationDate = source.LimitationDate;
            target.DischargeDate = source.DischargeDate;
            target.IsActualBilling = source.IsActualBilling;
            target.TY_S_WeekCycleID = source.TY_S_WeekCycleID;
            target.IsCycleEven = source.IsCycleEven;
            target.IsKeyObject = source.IsKeyObject;
            target.IsJumper = source.IsJumper;
            target.DeviantCostUnit = source.DeviantCostUnit;
            target.Surveillance = source.Surveillance;
            target.Information = source.Information;
            target.TY_S_ExportSpecialWageTypeID = source.TY_S_ExportSpecialWageTypeID;

            if (source.NotesApplyNextMonth)
            {
                target.Notes = source.Notes;
                target.NotesApplyNextMonth = true;
            }
            if (source.NotesDevisionManagerApplyNextMonth)
            {
                target.NotesDevisionManager = source.NotesDevisionManager;
                target.NotesDevisionManagerApplyNextMonth = true;
            }
        }

        /// <summary>
        /// One site after the other: its next month is created when missing, both months are loaded
        /// and the zones copied, then saved before the next site starts.
        /// </summary>
        public void ApplyItems(MassApplyItem[] items)
        {
            if (items.Length == 0)
                return;

            var item = items[0];
            var objectID = item.C_Object.C_ObjectID;

            void Apply() => DataService.SchedulingRepository.GetSchedulingForMonthAndObject(objectID, (short)item.CurrentMonth.Month, (short)item.CurrentMonth.Year, false, result =>
            {
                ApplyMonth(item, result);
                DataService.SaveChanges(saved =>
                {
                    item.Refresh();
                    ApplyItems(items[1..]);
                }, "Speichere übernommene Daten", "SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApplyViewVM.ApplyItems()");
            });

            if (item.NextMonthSchedule == null)
                DataService.SchedulingRepository.CreateMonthSchedule(objectID, (short)item.NextMonth.Month, (short)item.NextMonth.Year, item.WorkZoneCount, CurrentUser.U_UserID, Apply);
            else
                Apply();
        }

        public override void OnSelected() => ReloadItems();

        protected override void Initialize()
        {
            MassApplyItems = [];
            ApplySelectedCommand = new DelegateCommand(ApplySelected, () => HasUserWriteAccess && MassApplyItems.Any(x => x.IsSelected));
            ApplyAllCommand = new DelegateCommand(ApplyAll, () => HasUserWriteAccess && MassApplyItems.Any());
        }

        protected override void OnSelectedDevisionManagerChanged() => ReloadItems();

        protected override void OnSelectedMonthChanged() => ReloadItems();

        protected override void OnSelectedYearChanged() => ReloadItems();

        private void ApplyAll()
        {
            if (MessageBox.Show($"Möchten Sie wirklich alle {MassApplyItems.Count} Objekte in den Folgemonat übernehmen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Alle Objekte übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
                ApplyItems([.. MassApplyItems]);
        }

        /// <summary>
        /// The month (and the next) as the scheduling repository loaded them, tracked by the shared
        /// context; the next month takes zone count, staff and weekday times and is unlocked.
        /// </summary>
        private void ApplyMonth(MassApplyItem item, ISchedulingMonthDataResult result)
        {
            var now = DateTime.Now;
            var user = CurrentUser.U_UserID;
            var source = result.S_MonthSchedules.First(x => x.C_ObjectID == item.C_Object.C_ObjectID && x.Year == item.CurrentMonth.Year && x.Month == item.CurrentMonth.Month);
            var target = item.NextMonthSchedule = result.S_MonthSchedules.First(x => x.C_ObjectID == item.C_Object.C_ObjectID && x.Year == item.NextMonth.Year && x.Month == item.NextMonth.Month);

            target.WorkZoneCount = item.WorkZoneCount;
            if (target.IsLocked == true)
                (target.IsLocked, target.H_LastUpdate, target.H_LastUpdateTokenID) = (false, now, user);
            (target.PreviousMonthAppliedDate, target.PreviousMonthAppliedTokenID) = (now, user);

            foreach (var sourceZone in result.S_ZoneSchedules.Where(x => x.S_MonthScheduleID == source.S_MonthScheduleID))
            {
                // Zones the next month does not have are skipped.
                var targetZone = result.S_ZoneSchedules.FirstOrDefault(x => x.S_MonthScheduleID == target.S_MonthScheduleID && x.C_WorkZoneID == sourceZone.C_WorkZoneID);
                if (targetZone == null)
                    continue;

                ApplyZoneSchedule(sourceZone, targetZone, sourceZone.E_EmployeeID is int id && DataService.DataRepository.E_Employees.TryGetValue(id, out var employee) ? employee : null);

                foreach (var sourceWeek in result.S_WeekDaySchedules.Where(x => x.S_ZoneScheduleID == sourceZone.S_ZoneScheduleID))
                {
                    var targetWeek = result.S_WeekDaySchedules.FirstOrDefault(x => x.S_ZoneScheduleID == targetZone.S_ZoneScheduleID && x.DayOfWeek == sourceWeek.DayOfWeek);
                    if (targetWeek == null)
                        DataService.Context.S_WeekDaySchedules.Add(targetWeek = new S_WeekDaySchedules { S_ZoneSchedule = targetZone, DayOfWeek = sourceWeek.DayOfWeek, H_Created = now, H_CreatedTokenID = user });

                    (targetWeek.DayRate, targetWeek.HoursTotal, targetWeek.ManualAdvice, targetWeek.WorkBreak, targetWeek.WorkBreakNight, targetWeek.WorkEnd, targetWeek.WorkStart) =
                        (sourceWeek.DayRate, sourceWeek.HoursTotal, sourceWeek.ManualAdvice, sourceWeek.WorkBreak, sourceWeek.WorkBreakNight, sourceWeek.WorkEnd, sourceWeek.WorkStart);
                }
            }
        }

        private void ApplySelected()
        {
            var selected = MassApplyItems.Where(x => x.IsSelected).ToArray();
            if (MessageBox.Show($"Möchten Sie wirklich alle {selected.Length} ausgewählten Objekte in den Folgemonat übernehmen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Ausgewählte Objekte übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
                ApplyItems(selected);
        }

        /// <summary>
        /// The month schedules of the selected month on the filtered sites, each with the next
        /// month's schedule of its site when there is one.
        /// </summary>
        private void ReloadItems()
        {
            if (!IsSelected || !MonthSelectorVM.IsMonthSelected)
                return;

            var current = MonthSelectorVM.FirstDayOfMonth;
            var next = current.AddMonths(1);
            var objects = Parent.GetFilteredObjects();
            var repository = DataService.DataRepository;

            DataService.ExecuteAsyncOperation(ds =>
            {
                lock (ds.Context)
                    return ds.Context.S_MonthSchedules.Where(x => objects.Contains(x.C_ObjectID) &&
                                                                   ((x.Year == current.Year && x.Month == current.Month) || (x.Year == next.Year && x.Month == next.Month)))
                                                      .ToList();
            }, result =>
            {
                MassApplyItems.Clear();
                foreach (var schedule in result.Result.Where(x => x.Month == current.Month && repository.C_Objects.ContainsKey(x.C_ObjectID))
                                                      .OrderBy(x => repository.C_Objects[x.C_ObjectID].CostUnit))
                {
                    MassApplyItems.Add(new MassApplyItem(this)
                    {
                        C_Object = repository.C_Objects[schedule.C_ObjectID],
                        Schedule = schedule,
                        NextMonthSchedule = result.Result.FirstOrDefault(x => x.C_ObjectID == schedule.C_ObjectID && x.Month == next.Month),
                        CurrentMonth = current,
                        NextMonth = next,
                        WorkZoneCount = schedule.WorkZoneCount
                    });
                }

                ApplyAllCommand.RaiseCanExecuteChanged();
                ApplySelectedCommand.RaiseCanExecuteChanged();
            }, true, "Laden der Monatspläne", "SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApplyViewVM.ReloadItems()");
        }
    }
}
