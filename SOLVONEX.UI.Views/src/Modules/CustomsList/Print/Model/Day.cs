/*
 * Wraps a date for the printed list, deriving its weekend flag and short weekday name.
 */
using System;

namespace SOLVONEX.UI.Views.Modules.CustomsList.Print.Model
{
    public class Day
    {
        public DateTime Date { get; set; }
        public bool IsWeekend
        {
            get
            {
                return Date.DayOfWeek == DayOfWeek.Saturday || Date.DayOfWeek == DayOfWeek.Sunday;
            }
        }

        public string Weekday
        {
            get
            {
                // Abbreviated day name in the current culture.
                return Date.ToString("ddd");
            }
        }
    }
}
