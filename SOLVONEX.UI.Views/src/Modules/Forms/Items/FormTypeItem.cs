/*
 * Pairs a display name and a view name with the form-type view model behind them. The constructor
 * sets all three, and they stay writable afterwards.
 */
using SOLVONEX.UI.Views.Modules.Forms.Helper;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Forms.Items
{
    public class FormTypeItem : BindableBase
    {
        public FormTypeItem(string displayName, string viewName, FormViewTypeVMBase viewModel)
        {
            DisplayName = displayName;
            ViewName = viewName;
            ViewModel = viewModel;
        }

        public string DisplayName { get; set; }
        public FormViewTypeVMBase ViewModel { get; set; }
        public string ViewName { get; set; }
    }
}
