using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model
{
    /// <summary>
    /// One employee's work on one day within a single work zone.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Day} {DayType}")]
    public class EmployeeWorkday
    {
        /// <summary>
        /// Gets or sets the type of work day.
        /// </summary>
        public DayType DayType { get; set; }

        /// <summary>
        /// Gets or sets the day for which this information is.
        /// </summary>
        public Day Day { get; set; }

        /// <summary>
        /// Per craft type time entries for the day; starts empty from the constructor.
        /// </summary>
        public System.Collections.Generic.IList<EmployeeWorkdayAdditionDetail> EmployeeWorkdayAdditionDetails { get; set; }

        /// <summary>
        /// Gets or sets if this day is additional work.
        /// </summary>
        public bool IsAdditionalWork { get; set; }

        /// <summary>
        /// Gets or sets if this day has a deviation.
        /// </summary>
        public bool IsDeviation { get; set; }
        /// <summary>
        /// Gets or sets if this day is leave.
        /// </summary>
        public bool IsLeaveTaken { get; set; }

        /// <summary>
        /// Gets or sets if this day is regular work.
        /// </summary>
        public bool IsRegularWork { get; set; }

        /// <summary>
        /// Gets or sets the work break hours for this day.
        /// </summary>
        public double WorkBreak { get; set; }

        /// <summary>
        /// Gets or sets the work display for notes or other things.
        /// </summary>
        public string WorkDisplay { get; set; }
        /// <summary>
        /// Gets or sets the end of work.
        /// </summary>
        public System.DateTime? WorkEnd { get; set; }
        /// <summary>
        /// Gets or sets the sum of additional worked hours for this day.
        /// </summary>
        public double WorkHoursAddtional { get; set; }
        /// <summary>
        /// Gets or sets the amount of planned worked hours for this day.
        /// </summary>
        public double WorkHoursPlanned { get; set; }
        /// <summary>
        /// Gets or sets the start of work.
        /// </summary>
        public System.DateTime? WorkStart { get; set; }

        public string Deviation { get; set; }

        public short? TY_S_HoursRealDeviationID { get; set; }

        public double WorkHoursTarget { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeWorkday"/> class.
        /// </summary>
        /// <param name="day">The instance of the day model</param>
        public EmployeeWorkday(Day day)
        {
            Day = day;
            // The day type is copied once from the Day, so later changes to Day.DayType do not
            // reach this workday and the two can drift apart.
            DayType = day.DayType;
            EmployeeWorkdayAdditionDetails = new System.Collections.Generic.List<EmployeeWorkdayAdditionDetail>();
        }
    }

    /// <summary>
    /// One additional work entry for a craft type, with its own times, break and total hours.
    /// </summary>
    public class EmployeeWorkdayAdditionDetail
    {
        public int CraftTypeID { get; set; }

        public double HoursTotal { get; set; }
        public System.DateTime? WorkStart { get; set; }
        public System.DateTime? WorkEnd { get; set; }
        public double WorkBreak { get; set; }
    }
}
