/*
 * Holds the schedule fields that EmployeeLimitValidator.FromDB reads from one row. Most amounts
 * are kept as text and parsed later with TryParse.
 */
namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ZoneSchedulesInfo
    {
        public string? CalcAdditionDay { get; set; }

        public string? CalcFlatCharge { get; set; }

        /// <summary>
        /// The internal setters limit writing to this assembly, such as FromDB's initializer.
        /// </summary>
        public string? CalcHoliday { get; internal set; }

        public double? CalcUnproductive { get; internal set; }

        /// <summary>
        /// Drives every hour-based amount in EmployeeLimitValidator; null leaves those amounts at
        /// 0.
        /// </summary>
        public double? HourlyRate { get; set; }

        public bool? IsJumper { get; set; }

        public int S_MonthScheduleID { get; set; }

        public int S_ZoneScheduleID { get; set; }
    }
}
