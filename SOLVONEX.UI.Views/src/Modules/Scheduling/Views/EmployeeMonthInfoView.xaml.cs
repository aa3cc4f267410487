/*
 * Code-behind that receives its view model by constructor injection and uses it as the
 * DataContext.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    [RegisterDependency(ViewName = "EmployeeMonthInfoView")]
    public partial class EmployeeMonthInfoView : UserControl
    {
        public EmployeeMonthInfoView(EmployeeMonthInfoVM viewModel)
        {
            // Assigned before InitializeComponent, so the bindings resolve against it from the
            // start.
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; it only forwards the value to DataContext.
        /// </summary>
        public EmployeeMonthInfoVM ViewModel { set { DataContext = value; } }
    }
}
