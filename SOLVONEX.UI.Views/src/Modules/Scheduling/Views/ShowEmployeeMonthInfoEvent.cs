/*
 * Describes a request to show the employee month info view, with no region context. It carries
 * month, year, employee ID, name and number as navigation parameters.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ShowEmployeeMonthInfoEvent : IShowUserDialogEvent
    {
        public ShowEmployeeMonthInfoEvent(short month, short year, int employeeID, string employeeName, int? employeeNumber)
        {
            RegionContext = null;

            // All values travel as strings; a missing employee number becomes "-" instead of being
            // left out, so the "employeeNumber" key is present in every case.
            Args = new NavigationParameters
            {
                { "month", month.ToString() },
                { "year", year.ToString() },
                { "employeeID", employeeID.ToString() },
                { "employeeName", employeeName },
                { "employeeNumber", employeeNumber.HasValue ? employeeNumber.Value.ToString() : "-"}
            };
        }

        #region IShowUserDialogEvent Members

        public NavigationParameters Args { get; private set; }

        public object RegionContext { get; private set; }

        /// <summary>
        /// Uses nameof, so the target string follows the view class name if that class is renamed.
        /// </summary>
        public string TargetView { get => nameof(EmployeeMonthInfoView); }

        #endregion IShowUserDialogEvent Members
    }
}
