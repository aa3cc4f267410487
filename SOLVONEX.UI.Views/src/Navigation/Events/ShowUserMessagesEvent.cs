/*
 * Memberless payload whose type alone signals a request to show user messages.
 */
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.Modules.DataModel;
using System.Windows;

namespace SOLVONEX.UI.Views.Navigation.Events
{
    public class ShowUserMessagesEvent : IShowUserMessagesEvent
    {
    }
}
