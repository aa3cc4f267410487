/*
 * Binds one object/work-zone row of an employee's monthly limit overview. The constructor copies
 * the descriptive fields from an EmployeeLimitInfoItem and keeps that item in LimitInfo, from
 * which Addition reads the computed amounts. The navigate command stores this row's work zone and
 * object, plus the parent's month and year, in the settings service. It then closes the parent
 * dialog and publishes a request to switch to "SchedulingView".
 */
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class EmployeeInfoItem : BindableBase
    {
        public string? FlatCharge
        {
            get
            {
                // Flat charge is only available for Netto employees
                if (TaxType == null || !TaxType.Contains("Netto"))
                    return null;

                // Returns the raw text from the schedule, not the parsed decimal in
                // LimitInfo.CalcFlatcharge. The "Netto" check is case-sensitive.
                return this.Schedule.CalcFlatCharge;
            }
        }

        public EmployeeInfoItem(EmployeeMonthInfoVM parent, EmployeeLimitInfoItem limitInfo)
        {
            this.Parent = parent;
            this.LimitInfo = limitInfo;

            this.ObjectID = limitInfo.ObjectID;
            this.ObjectName = limitInfo.ObjectName;
            this.WorkzoneID = limitInfo.WorkzoneID;
            this.WorkzoneName = limitInfo.WorkzoneName;
            this.TaxType = limitInfo.TaxType;
            this.HourlyRate = limitInfo.HourlyRate;
            this.HoursTarget = limitInfo.HoursTarget;
            this.Information = limitInfo.Information;
            this.Schedule = limitInfo.Schedule;

            Initialize();
        }

        public string Addition
        {
            get
            {
                // Sums the already rounded amounts. For example, 100.00 + 12.50 + 3.25 gives
                // 115.75, which the "c" format renders as currency in the current culture.
                var x = LimitInfo.CalcAddition + LimitInfo.CalcHoliday + LimitInfo.CalcUnproductive;
                return $"{x:c}";
            }
        }

        public double? HourlyRate { get; set; }

        public double? HoursTarget { get; set; }

        public string? Information { get; set; }

        public DelegateCommand NavigateToObjectCommand { get; set; } = null!;

        public int ObjectID { get; set; }

        public string ObjectName { get; set; } = null!;

        public EmployeeMonthInfoVM Parent { get; set; }

        public EmployeeLimitInfoItem LimitInfo { get; }

        /// <summary>
        /// Holds the same instance as LimitInfo.Schedule, because the constructor copies the
        /// reference.
        /// </summary>
        public ZoneSchedulesInfo Schedule { get; set; } = null!;

        public string TaxType { get; set; } = null!;

        public int WorkzoneID { get; set; }

        public string WorkzoneName { get; set; } = null!;

        private void Initialize()
        {
            NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
        }

        private void NavigateToObject()
        {
            var settings = ServiceLocator.Current.GetInstance<ISettingsService>();
            settings.LastWorkZone = WorkzoneID;
            settings.LastObject = ObjectID;
            // Month and year come from the parent view model, not from this row.
            settings.LastMonth = this.Parent.Month;
            settings.LastYear = this.Parent.Year;

            var changeRequest = new ChangeMenuRequest { RequestedMenu = "SchedulingView" };
            // The dialog is closed before the menu change request is published.
            Parent.CloseDialog();
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IChangeMenuRequest>>().Publish(changeRequest);
        }
    }
}
