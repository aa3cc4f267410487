/*
 * Row view model pairing an employee's zone schedule for the current month with the one from the
 * previous month, used to carry remaining leave into the new year. On construction it looks up the
 * object, work zone and employee in the parent's data repository and proposes a carry-over amount
 * from the previous schedule's entitlement minus leave taken. Applying a single row asks for
 * confirmation and hands it to the parent's ApplyItems. Selection changes re-query the parent's
 * ApplySelectedCommand so bulk apply follows the checked rows.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.LeaveApplyTurnOfTheYear.Items
{
    public class LeaveApplyTurnOfTheYearItem : BindableBase
    {
        public LeaveApplyTurnOfTheYearItem(LeaveApplyTurnOfTheYearViewVM parent, S_ZoneSchedules currentMonthSchedule, S_ZoneSchedules previousMonthSchedule)
        {
            Parent = parent;
            CurrentZoneSchedule = currentMonthSchedule;
            PreviousZoneSchedule = previousMonthSchedule;
            Initialize();
        }

        public DelegateCommand ApplyItemCommand { get; set; }
        public C_Objects C_Object { get; set; }
        public C_WorkZones C_WorkZones { get; set; }
        /// <summary>
        /// The Current and Previous values read straight through to the two schedules and raise no
        /// change notifications of their own.
        /// </summary>
        public double? CurrentLeaveEntitlement => CurrentZoneSchedule.LeaveEntitlement;
        public double? CurrentLeavePreviousYear => CurrentZoneSchedule.LeavePreviousYear;
        public double? CurrentLeaveTaken => CurrentZoneSchedule.LeaveTaken;
        public S_ZoneSchedules CurrentZoneSchedule { get; set; }
        public E_Employees E_Employee { get; private set; }
        public string EmployeeName => $"{E_Employee.EmployeeNumber} - {E_Employee.LastName}, {E_Employee.FirstName}";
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
        public LeaveApplyTurnOfTheYearViewVM Parent { get; set; }
        public double? PreviousLeaveEntitlement => PreviousZoneSchedule.LeaveEntitlement;
        public double? PreviousLeavePreviousYear => PreviousZoneSchedule.LeavePreviousYear;
        public double? PreviousLeaveTaken => PreviousZoneSchedule.LeaveTaken;
        public S_ZoneSchedules PreviousZoneSchedule { get; set; }
        public double? ToBeAppliedLeavePreviousYear
        {
            get => _toBeAppliedLeavePreviousYear;
            set
            {
                // Equals on a nullable double treats two nulls as equal, so an unchanged value
                // raises no notification.
                if (value.Equals(_toBeAppliedLeavePreviousYear))
                    return;
                _toBeAppliedLeavePreviousYear = value;
                RaisePropertyChanged(nameof(ToBeAppliedLeavePreviousYear));
            }
        }
        public double? ToBeAppliedLeaveEntitlement
        {
            get => _toBeAppliedLeaveEntitlement;
            set
            {
                if (value.Equals(_toBeAppliedLeaveEntitlement))
                    return;
                _toBeAppliedLeaveEntitlement = value;
                RaisePropertyChanged(nameof(ToBeAppliedLeaveEntitlement));
            }
        }

        private void ApplyItem()
        {
            if (MessageBox.Show("Möchten Sie den ausgewählten Urlaub wirklich übernehmen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Urlaub übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                Parent.ApplyItems(new[] { this });
            }
        }

        private void Initialize()
        {
            // Write access is read from the parent's own parent; the command re-evaluates it only
            // when asked by WPF.
            ApplyItemCommand = new DelegateCommand(ApplyItem, () => Parent.Parent.HasUserWriteAccess);
            NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
            C_Object = Parent.DataService.DataRepository.C_Objects[CurrentZoneSchedule.S_MonthSchedule.C_ObjectID];
            C_WorkZones = Parent.DataService.DataRepository.C_WorkZones[CurrentZoneSchedule.C_WorkZoneID];
            // E_EmployeeID is nullable and .Value throws when the current schedule has no
            // employee, so rows can only be built for assigned schedules.
            E_Employee = Parent.DataService.DataRepository.E_Employees[CurrentZoneSchedule.E_EmployeeID.Value];

            // Missing values count as 0; e.g. an entitlement of 30 with 22 taken leaves 8 to carry
            // over.
            var toBeAppliedLeaveEntitlement = (PreviousZoneSchedule.LeaveEntitlement ?? 0) - (PreviousZoneSchedule.LeaveTaken ?? 0);

            // A proposal is made only when the current schedule has no positive previous-year
            // leave (null or 0), the remainder is positive and differs from the current
            // previous-year value; e.g. remainder 8 with LeavePreviousYear null proposes 8.
            if (!(CurrentZoneSchedule.LeavePreviousYear > 0) && toBeAppliedLeaveEntitlement > 0 && toBeAppliedLeaveEntitlement != CurrentLeavePreviousYear)
            {
                ToBeAppliedLeavePreviousYear = toBeAppliedLeaveEntitlement;

                //Überschreiben, falls es vorher einen Urlaubsanspruch gab
                if (CurrentLeaveEntitlement == toBeAppliedLeaveEntitlement)
                {
                    // For example a current entitlement of 8 with a remainder of 8 proposes an
                    // entitlement of 0.
                    ToBeAppliedLeaveEntitlement = 0;
                }
            }
        }

        private void NavigateToObject()
        {
            // Opens the object and work zone at month 1 of the selected year.
            Parent.Parent.NavigateToObject(C_Object.C_ObjectID, C_WorkZones.C_WorkZoneID, Parent.MonthSelectorVM.SelectedYear, 1);
        }

        public void Refresh()
        {
            // Only clears the selection; the proposed amounts from Initialize stay as they are.
            IsSelected = false;
        }

        private double? _toBeAppliedLeaveEntitlement;
        private double? _toBeAppliedLeavePreviousYear;
        private bool _isSelected;
    }
}
