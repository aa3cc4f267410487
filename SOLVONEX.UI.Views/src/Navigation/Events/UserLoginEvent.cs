/*
 * Event payload that carries the user who logged in; the private setter fixes the user once it is
 * constructed.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using System.Windows;

namespace SOLVONEX.UI.Views.Navigation.Events
{
    public class UserLoginEvent : IUserLoginEvent
    {
        public UserLoginEvent(U_Users user)
        {
            LoginUser = user;
        }

        public U_Users LoginUser { get; private set; }
    }
}
