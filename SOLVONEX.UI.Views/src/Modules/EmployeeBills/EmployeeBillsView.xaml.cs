using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills
{
    /// <summary>
    /// Interaction logic for EmployeeBillsView.xaml
    /// </summary>
    [RegisterDependency(ViewName = ModuleViews.EMPLOYEE_BILLS)]
    public partial class EmployeeBillsView : UserControl
    {
        /// <summary>
        /// DataContext is assigned before InitializeComponent, so bindings see the view model
        /// immediately.
        /// </summary>
        public EmployeeBillsView(EmployeeBillsViewVM viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
