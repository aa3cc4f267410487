/*
 * One row of a daily work listing, with every value held as display text.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    public class EventRow : BindableBase
    {
        public string Day { get; set; }
        public string DayOfWeek { get; set; }
        public string HoursTotal { get; set; }
        public bool IsFirst { get; set; }
        public string WorkBreak { get; set; }
        public string WorkEnd { get; set; }
        public string WorkStart { get; set; }
        public string WorkZone { get; set; }
        /// <summary>
        /// IsFirst is not compared, so rows that differ only in it count as equal; all seven text
        /// fields must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EventRow e))
                return false;

            return (e.DayOfWeek == DayOfWeek &&
                e.Day == Day &&
                e.WorkStart == WorkStart &&
                e.WorkEnd == WorkEnd &&
                e.HoursTotal == HoursTotal &&
                e.WorkBreak == WorkBreak &&
                e.WorkZone == WorkZone);

        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
