/*
 * Pairs a user access type value with the display name shown for it.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    public class AccessTypeFilter : BindableBase
    {
        public TY_U_UserAccessTypes AccessType { get; set; }
        public string DisplayName { get; set; }
    }
}
