/*
 * Pairs a display name and a view name with the list-type view model that belongs to that view.
 */
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Lists.Items
{
    public class ListTypeItem : BindableBase
    {
        public ListTypeItem(string displayName, string viewName, ListViewTypeVMBase viewModel)
        {
            DisplayName = displayName;
            ViewName    = viewName;
            ViewModel   = viewModel;
        }

        public string DisplayName { get; set; }
        public string ViewName { get; set; }
        public ListViewTypeVMBase ViewModel { get; set; }
    }
}
