/*
 * Message naming the menu to switch to, published as an IChangeMenuRequest.
 */
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Modules.Lists.Helper
{
    public class ChangeMenuRequest : IChangeMenuRequest
    {
        public string RequestedMenu { get; set; }
    }
}
