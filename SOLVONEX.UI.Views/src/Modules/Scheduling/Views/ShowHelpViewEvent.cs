/*
 * Requests the view named "HelpView" with no region context and arguments that callers may set.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ShowHelpViewEvent : IShowUserDialogEvent
    {
        #region IShowUserDialogEvent Members

        /// <summary>
        /// Stays null unless a caller assigns it.
        /// </summary>
        public NavigationParameters Args { get; set; }
        public object RegionContext => null;
        public string TargetView { get => "HelpView"; }

        #endregion IShowUserDialogEvent Members
    }
}
