/*
 * Code-behind that only loads the XAML of the view registered as DoubleEmployeesView.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.DoubleEmployees;

[RegisterDependency(ViewName = "DoubleEmployeesView")]
public partial class DoubleEmployeesView : UserControl
{
    public DoubleEmployeesView()
    {
        InitializeComponent();
    }
}
