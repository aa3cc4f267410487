/*
 * Request to show the change-password dialog, passing the user ID as region context.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class ShowChangePasswordDialogEvent : IShowUserDialogEvent
    {
        #region Constructors

        public ShowChangePasswordDialogEvent(int userID)
        {
            // The ID is boxed into RegionContext; Args stays null unless set afterwards.
            RegionContext = userID;
        }

        public NavigationParameters Args { get; set; }

        #endregion Constructors

        #region Properties

        public object RegionContext { get; set; }

        public string TargetView => "ChangePasswordDialogView";

        #endregion Properties
    }
}
