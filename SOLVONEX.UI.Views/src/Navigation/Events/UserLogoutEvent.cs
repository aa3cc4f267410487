/*
 * Memberless payload whose type alone signals that the user logged out.
 */
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Navigation.Events
{
    public class UserLogoutEvent : IUserLogoutEvent
    {
    }
}
