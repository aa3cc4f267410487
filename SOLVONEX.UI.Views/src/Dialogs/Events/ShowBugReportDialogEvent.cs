/*
 * Parameterless event payload that signals a request to show the bug report dialog.
 */
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class ShowBugReportDialogEvent : IShowBugReportDialogEvent
    {
        #region Constructors

        public ShowBugReportDialogEvent()
        {
        }

        #endregion
    }
}
