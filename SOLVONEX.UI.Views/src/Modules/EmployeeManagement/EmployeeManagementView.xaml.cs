using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement
{
    /// <summary>
    /// Interaktionslogik für EmployeeManagementView.xaml
    /// </summary>
    [RegisterDependency(ViewName = ModuleViews.EMPLOYEE_MANAGEMENT)]
    public partial class EmployeeManagementView : UserControl
    {
        public EmployeeManagementView(EmployeeManagementViewVM viewModel)
        {
            // DataContext is set before InitializeComponent, so the XAML bindings find the view
            // model while the tree is built.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
