namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model
{
    /// <summary>
    /// Per-day totals for one employee; each hour value stays null when nothing is known, so a
    /// missing value can be told apart from zero hours.
    /// </summary>
    public class DaySummary
    {
        /// <summary>
        /// Gets or sets the day for which the information iss.
        /// </summary>
        public System.DateTime Day { get; set; }
        /// <summary>
        /// Gets or sets the sum of deviated worked hours of the employee for the current day.
        /// <value>Returns <c>null</c> if no value is available, else returns the hours.</value>
        /// </summary>
        public double? HoursDeviation { get; set; }

        /// <summary>
        /// Gets or sets the sum of planned worked hours of the employee for the current day.
        /// <value>Returns <c>null</c> if no value is available, else returns the hours.</value>
        /// </summary>
        public double? HoursPlanned { get; set; }

        /// <summary>
        /// Gets or sets the sum of real worked hours of the employee for the current day.
        /// <value>Returns <c>null</c> if no value is available, else returns the hours.</value>
        /// </summary>
        public double? HoursReal { get; set; }

        /// <summary>
        /// Gets or sets the sum of real leaves of the employee for the current day.
        /// <value>Returns <c>null</c> if no value is available, else returns the hours of leaves.</value>
        /// </summary>
        public double? LeaveTaken { get; set; }
        /// <summary>
        /// Gets or sets the sum of the work break time.
        /// </summary>
        public double? WorkBreak { get; set; }
        /// <summary>
        /// Gets or sets the working end time.
        /// </summary>
        public System.DateTime? WorkEnd { get; set; }
        /// <summary>
        /// Gets or sets the working start time.
        /// </summary>
        public System.DateTime? WorkStart { get; set; }
    }
}
