/*
 * Parameterless event payload that signals a request to show the version dialog.
 */
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class ShowVersionDialogEvent : IShowVersionDialogEvent
    {
        #region Constructors

        public ShowVersionDialogEvent()
        {
        }

        #endregion Constructors
    }
}
