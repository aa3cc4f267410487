/*
 * Derives display fields for one calendar date in the print view: the short weekday name, the day
 * of the month, the weekday, the week number and whether that week is even. DayType and
 * HolidayInformation stay settable and are assigned from outside.
 */
using System;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    public class DayItem : BindableBase
    {
        public DayItem(DateTime day)
        {
            Day = day;
            Initialize();
        }

        public short CalendarWeek { get; private set; }
        public DateTime Day { get; }
        public int DayOfMonth { get; private set; }
        public DayOfWeek DayOfWeek { get; private set; }
        public DayType DayType { get; set; }
        public HolidayInformation HolidayInformation { get; set; }
        public bool IsCalendarWeekEven { get; private set; }
        public string ShortDayOfWeek { get; private set; }

        private void Initialize()
        {
            // The "ddd" format gives the abbreviated day name in the current culture.
            ShortDayOfWeek = Day.ToString("ddd");
            DayOfMonth = Day.Day;
            DayOfWeek = Day.DayOfWeek;
            CalendarWeek = Day.CalendarWeekISO();
            // The parity comes from the week number returned by CalendarWeekISO. For example, week
            // 14 gives true.
            IsCalendarWeekEven = CalendarWeek % 2 == 0;
        }
    }
}
