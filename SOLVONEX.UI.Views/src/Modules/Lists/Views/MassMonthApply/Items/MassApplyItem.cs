/*
 * Row view model for one object in the mass month-apply list, holding the object, its current
 * month schedule and the next month's schedule. The constructor only wires commands; the parent
 * fills the data properties afterwards. DataAvailable reports whether the next month exists and
 * when, if ever, the previous month was applied to it. Applying a row asks for confirmation and
 * passes it to the parent's ApplyItems, and Refresh clears the selection and re-reads
 * DataAvailable.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApply.Items
{
    public class MassApplyItem : BindableBase
    {
        private bool _isSelected;
        private int _workZoneCount;

        public MassApplyItem(MassMonthApplyViewVM parent)
        {
            Parent = parent;
            Initialize();
        }

        public DelegateCommand ApplyItemCommand { get; set; }
        public C_Objects C_Object { get; set; }
        public DateTime CurrentMonth { get; set; }
        /// <summary>
        /// Computed on each read with no notification of its own; Refresh raises it so bindings
        /// re-read after the schedules change.
        /// </summary>
        public string DataAvailable
        {
            get
            {
                // Three states: no next-month schedule gives "Monat leer", a schedule without an
                // applied date gives "Nicht übernommen", otherwise the applied date in short
                // format.
                if (NextMonthSchedule != null)
                {
                    if (NextMonthSchedule.PreviousMonthAppliedDate.HasValue)
                    {
                        return "Übernahme am: " + NextMonthSchedule.PreviousMonthAppliedDate.Value.ToShortDateString();
                    }
                    else
                    {
                        return "Nicht übernommen";
                    }
                }
                else
                {
                    return "Monat leer";
                }
            }
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Every set, even to the same value, re-queries whether the parent's bulk-apply
                // command can run.
                Parent.ApplySelectedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        public DelegateCommand NavigateToObjectCommand { get; set; }
        public DateTime NextMonth { get; set; }
        public S_MonthSchedules NextMonthSchedule { get; set; }
        public MassMonthApplyViewVM Parent { get; set; }
        public S_MonthSchedules Schedule { get; set; }
        public int WorkZoneCount
        {
            get => _workZoneCount;
            set
            {
                _workZoneCount = value;
                RaisePropertyChanged(nameof(WorkZoneCount));
            }
        }

        public void Refresh()
        {
            IsSelected = false;
            RaisePropertyChanged(nameof(DataAvailable));
        }

        private void ApplyItem()
        {
            // C_Object must be set before this runs, since the caption uses its Name.
            if (MessageBox.Show("Möchten Sie wirklich das gewählte Objekte übernehmen? Dieser Vorgang kann nicht rückgängig gemacht werden!", $"{C_Object.Name} Objekte übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                Parent.ApplyItems(new[] { this });
            }
        }

        private void Initialize()
        {
            // Write access is read from the direct parent here, while navigation goes through the
            // parent's own parent.
            ApplyItemCommand = new DelegateCommand(ApplyItem, () => Parent.HasUserWriteAccess);
            NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
        }

        private void NavigateToObject()
        {
            // Passes null for the work zone, so navigation opens the whole object at CurrentMonth.
            Parent.Parent.NavigateToObject(C_Object.C_ObjectID, null, (short)CurrentMonth.Year, (short)CurrentMonth.Month);
        }
    }
}
