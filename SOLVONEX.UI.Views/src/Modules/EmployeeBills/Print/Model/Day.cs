using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model
{
    /// <summary>
    /// Describes one calendar day for the statement pages, with a default day type and any static
    /// holiday found for its date.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Date} {DayType}")]
    public class Day
    {
        /// <summary>
        /// Gets or sets the day's date.
        /// </summary>
        public System.DateTime Date { get; set; }
        /// <summary>
        /// Gets or sets the type of work day.
        /// </summary>
        public DayType DayType { get; set; }
        public HolidayInformation HolidayInformation { get; set; }
        /// <summary>
        /// Gets if the day is a weekend day (saturday or sunday).
        /// </summary>
        public bool IsWeekend
        {
            get
            {
                return Date.DayOfWeek == System.DayOfWeek.Saturday || Date.DayOfWeek == System.DayOfWeek.Sunday;
            }
        }
        /// <summary>
        /// Gets an abbreviated string of the weekday.
        /// </summary>
        public string Weekday
        {
            get
            {
                // The abbreviation follows the current culture, so the text printed depends on the
                // thread's culture.
                return Date.ToString("ddd");
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Day"/> class.
        /// </summary>
        /// <param name="date">The day's date.</param>
        public Day(System.DateTime date)
        {
            Date = date;
            DayType = DayType.NormalDay;
            // Only Sunday defaults to Sunday; Saturday stays NormalDay even though IsWeekend reports it
            // as a weekend day.
            if (Date.DayOfWeek == System.DayOfWeek.Sunday)
            {
                DayType = DayType.Sunday;
            }

            // HolidayInformation is left null for dates that are not static holidays, so readers
            // must check for null.
            if (HolidayCalculator.IsStaticHoliday(Date))
            {
                HolidayInformation = HolidayCalculator.GetStaticHolidayInformation(Date);
            }
        }
    }
}
