/*
 * Code-behind for the factor list view: the injected view model becomes the DataContext, and it is
 * assigned before InitializeComponent so the XAML bindings see it from the start.
 */
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Modules.FactorList
{
    [RegisterDependency(ViewName = "FactorListView")]
    public partial class FactorListView : UserControl
    {

        public FactorListView(FactorListViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public FactorListViewVM ViewModel
        {
            set => DataContext = value;
        }
    }
}
