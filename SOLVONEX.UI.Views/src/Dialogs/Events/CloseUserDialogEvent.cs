/*
 * Message payload asking the open user dialog to close, carrying its result and sender.
 */
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class CloseUserDialogEvent : ICloseUserDialogEvent
    {
        public bool DialogResult { get; set; }

        public string Source { get; set; }
    }
}
