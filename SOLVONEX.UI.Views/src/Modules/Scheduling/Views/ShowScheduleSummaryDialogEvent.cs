/*
 * Requests "ScheduleSummaryView" and passes the given object as its region context. That view's
 * model reads the dialog region's context as a ZoneScheduleViewVM.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ShowScheduleSummaryDialogEvent : IShowUserDialogEvent
    {
        public ShowScheduleSummaryDialogEvent(object regionContext)
        {
            RegionContext = regionContext;
        }

        #region IShowUserDialogEvent Members

        public NavigationParameters Args { get; set; }
        public object RegionContext { get; private set; }
        public string TargetView { get => "ScheduleSummaryView"; }

        #endregion IShowUserDialogEvent Members
    }
}
