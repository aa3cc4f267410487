/*
 * Pairs a company record with the display name shown for it.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    public class CompanyItem : BindableBase
    {
        public C_Companies Company { get; set; }
        public string DisplayName { get; set; }
    }
}
