/*
 * Holds the header fields and event rows for one page of a report result, plus the page position
 * shown as page/count. Clone copies only the header strings, so a new page can start with the same
 * header and an empty event list. Page and PageCount are left at zero, to be set afterwards.
 */
using SOLVONEX.UI.Views.Modules.ReportingV2;
using Prism.Mvvm;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.ReportingV2.Views
{
    public class ResultViewModel : BindableBase
    {
        #region Public Constructors

        public ResultViewModel()
        {
            Events = new List<EventRow>();
        }

        #endregion Public Constructors

        #region Public Properties

        public string CompanyName { get; set; }
        public string CostUnit { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNumber { get; set; }
        /// <summary>
        /// Inside this namespace, EventRow resolves to the type declared below, which takes
        /// precedence over the one brought in by the using directive.
        /// </summary>
        public List<EventRow> Events { get; set; }
        public string IsKeyObject { get; set; }
        public string Month { get; set; }
        public string ObjectName { get; set; }

        public int Page { get; set; }

        public int PageCount { get; set; }

        public string Pages
        {
            get
            {
                // Page 2 of PageCount 5 gives "2/5".
                return string.Format("{0}/{1}", Page, PageCount);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Events gets a fresh empty list from the constructor, and Page and PageCount are not
        /// copied, so the clone starts at 0/0.
        /// </summary>
        public ResultViewModel Clone()

        {
            return new ResultViewModel()
            {
                CompanyName = CompanyName,
                CostUnit = CostUnit,
                EmployeeName = EmployeeName,
                EmployeeNumber = EmployeeNumber,
                IsKeyObject = IsKeyObject,
                Month = Month,
                ObjectName = ObjectName
            };
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Same fields and equality as the EventRow in the parent ReportingV2 namespace, declared again
    /// here for this namespace.
    /// </summary>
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
        /// Equality compares the seven text fields only; IsFirst is ignored.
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
