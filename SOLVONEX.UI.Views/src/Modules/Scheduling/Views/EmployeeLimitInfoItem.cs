/*
 * Holds one result row of the flat-charge query for one object and work zone. The identifying
 * fields are fixed in the constructor. EmployeeLimitValidator fills the four Calc amounts
 * afterwards; any amount that is not filled keeps its default of 0.
 */
namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class EmployeeLimitInfoItem
    {
        public EmployeeLimitInfoItem(int objectID, string objectName, int workzoneID, string workzoneName, string taxType, double? hourlyRate, double? hoursTarget, string information, ZoneSchedulesInfo schedule)
        {
            ObjectID = objectID;
            ObjectName = objectName;
            WorkzoneID = workzoneID;
            WorkzoneName = workzoneName;
            TaxType = taxType;
            HourlyRate = hourlyRate;
            HoursTarget = hoursTarget;
            Information = information;
            Schedule = schedule;
        }

        public decimal CalcAddition { get; internal set; }

        /// <summary>
        /// Unlike the other amounts, this is the parsed text without rounding.
        /// </summary>
        public decimal CalcFlatcharge { get; set; }

        public decimal CalcHoliday { get; set; }

        public decimal CalcUnproductive { get; set; }

        public double? HourlyRate { get; }

        public double? HoursTarget { get; }

        public string? Information { get; }

        public int ObjectID { get; }

        public string? ObjectName { get; }

        /// <summary>
        /// The raw schedule values that the Calc amounts are derived from.
        /// </summary>
        public ZoneSchedulesInfo Schedule { get; }

        public string TaxType { get; }

        public int WorkzoneID { get; }

        public string WorkzoneName { get; }
    }
}
