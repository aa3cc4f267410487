namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model
{
    /// <summary>
    /// Monthly hour statement for one employee, combining the days shown on each page with per-day
    /// summaries and per-zone workdays.
    /// </summary>
    public class EmployeeBill
    {
        /// <summary>
        /// Gets or sets the sums for each craft type in a month.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, decimal> CraftTypeSums { get; set; }

        /// <summary>
        /// Gets or sets all the employee's days, where the keys are DayDates and the values are Days.
        /// </summary>
        /// <remarks>
        /// This is not the actual month, but the combined days that are presented on each page.
        /// </remarks>
        public System.Collections.Generic.Dictionary<System.DateTime, Day> Days { get; set; }

        /// <summary>
        /// Gets or sets the employee's day summaries for each day, organized in a dictionary where keys are DayDates and values are DaySummaries.
        /// </summary>
        /// <remarks>
        /// This is not the actual month, but the combined days that are presented on each page.
        /// </remarks>
        public System.Collections.Generic.Dictionary<System.DateTime, DaySummary> DaySummaries { get; set; }

        /// <summary>
        /// Employee identifier, kept separate from EmployeeNumber, which is the number shown to
        /// users.
        /// </summary>
        public int EmployeeID { get; set; }
        /// <summary>
        /// Gets or sets the employee's name.
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// Gets or sets the date that the employee actually started working.
        /// </summary>
        public System.DateTime? EmployeeWorkStart { get; set; }

        /// <summary>
        /// Gets or sets the date that the employee is discharged.
        /// </summary>
        public System.DateTime? EmployeeDischarge { get; set; }

        /// <summary>
        /// Gets or sets the date that the employee's limitation begins.
        /// </summary>
        public System.DateTime? EmployeeLimitation { get; set; }

        /// <summary>
        /// Gets or sets the employee's number.
        /// </summary>
        public int EmployeeNumber { get; set; }

        /// <summary>
        /// Gets or sets the employee's work zones.
        /// </summary>
        public System.Collections.Generic.List<EmployeeWorkzone> EmployeeWorkzones { get; set; }

        /// <summary>
        /// Gets or sets the Month for which the statement is.
        /// </summary>
        public string Month { get; set; }

        /// <summary>
        /// The Total values are plain doubles, so unlike the nullable day summaries they read 0
        /// when nothing was recorded.
        /// </summary>
        public double TotalHoursDeviation { get; set; }

        public double TotalHoursPlanned { get; set; }

        public double TotalHoursReal { get; set; }

        public double TotalLeaveTaken { get; set; }

        /// <summary>
        /// Gets or sets the year for which the statement is.
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeBill"/> class.
        /// </summary>
        public EmployeeBill()
        {
            // The collections start empty rather than null, so callers can add to them and
            // enumerate them without a null check.
            EmployeeWorkzones = new System.Collections.Generic.List<EmployeeWorkzone>();
            Days = new System.Collections.Generic.Dictionary<System.DateTime, Day>();
            DaySummaries = new System.Collections.Generic.Dictionary<System.DateTime, DaySummary>();
        }
    }
}
