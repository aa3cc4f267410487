/*
 * Holds the data for one printed page of zone schedules. A page can carry up to three schedules,
 * and each ShowScheduleN flag is true only when its slot is set. Created reads the current local
 * time on every access, formatted as "dd.MM.yyyy HH:mm". At run time the constructor leaves every
 * property empty for the caller to fill. In design mode it fills sample objects so the layout has
 * data to show.
 */
using System;
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class PrintZoneSchedule : BindableBase
    {
        public string Created => DateTime.Now.ToString("dd.MM.yyyy HH:mm");

        public bool ShowSchedule1 => Schedule1 != null;
        public bool ShowSchedule2 => Schedule2 != null;
        public bool ShowSchedule3 => Schedule3 != null;

        public PrintZoneSchedule()
        {
            if (DesignTimeHelper.IsInDesignMode)
            {
                Parent = new SchedulingViewVM(null, null, null, null, null, null);
                Schedule1 = new ZoneScheduleViewVM(null, null);
                Schedule2 = new ZoneScheduleViewVM(null, null);
                Schedule3 = new ZoneScheduleViewVM(null, null);
                Page = 1;
                TotalPages = 3;
                Version = new Version(1, 2, 3, 4).ToString();
            }

        }

        public int Page { get; set; }

        public SchedulingViewVM Parent { get; set; }

        public ZoneScheduleViewVM Schedule1 { get; set; }

        public ZoneScheduleViewVM Schedule2 { get; set; }

        public ZoneScheduleViewVM Schedule3 { get; set; }

        public int TotalPages { get; set; }

        public string Version { get; set; }
    }
}
