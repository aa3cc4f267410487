/*
 * Pairs a comment with the GUID of the event it belongs to.
 */
using System;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class CommentDialogSubmit
    {
        public Guid EventGuid { get; set; }
        public string Comment { get; set; } = null!;
    }
}
