/*
 * Request to open the duplicate-employee dialog, carrying a region context fixed at construction.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class ShowDuplicateEmployeeViewEvent : IShowUserDialogEvent
    {
        #region Constructors

        public ShowDuplicateEmployeeViewEvent(object regionContext)
        {
            RegionContext = regionContext;
        }

        public NavigationParameters Args { get; set; }

        #endregion

        #region Properties

        public object RegionContext { get; private set; }

        /// <summary>
        /// Derived from the view's type name, so renaming DuplicateEmployeeView keeps the
        /// navigation target in step.
        /// </summary>
        public string TargetView => typeof(DuplicateEmployeeView).Name;

        #endregion
    }
}
