namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model
{
    /// <summary>
    /// An employee's workdays and hour sum within one work zone.
    /// </summary>
    public class EmployeeWorkzone
    {
        /// <summary>
        /// Gets or sets the cost unit of the workzone.
        /// </summary>
        public int CostUnit { get; set; }

        /// <summary>
        /// Gets or sets if the employee worked in this zone as a jumper.
        /// </summary>
        public bool IsJumper { get; set; }

        /// <summary>
        /// Gets or sets the workdays for each workzone for one employee.
        /// </summary>
        /// <value>The dictionary where the keys are WorkDayDates and the values are WorkDays.</value>
        public System.Collections.Generic.Dictionary<System.DateTime, EmployeeWorkday> Workdays { get; set; }
        /// <summary>
        /// Gets or sets the name of the workzone.
        /// </summary>
        public string Workzone { get; set; }

        /// <summary>
        /// The id of the ZoneScheulde for which these values are.
        /// </summary>
        public int ZoneScheuduleID { get; set; }

        /// <summary>
        /// Gets or sets the sum of that employee's hours worked in this workzone.
        /// </summary>
        public double ZoneSum { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeWorkzone"/> class.
        /// </summary>
        public EmployeeWorkzone()
        {
            // Starts empty so workdays can be added by date straight away; each date can appear
            // only once per zone.
            Workdays = new System.Collections.Generic.Dictionary<System.DateTime, EmployeeWorkday>();
        }
    }
}
