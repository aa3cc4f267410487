using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists
{
    /// <summary>
    /// Menu "Listen": the list types with month and division manager filter beside the region that
    /// shows the chosen list.
    /// </summary>
    [RegisterDependency(ViewName = ModuleViews.LISTS)]
    public partial class ListsView : UserControl
    {
        public ListsView(ListsViewVM viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
