using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

[RegisterDependency(ViewName = ModuleViews.COMPANY_MANAGEMENT)]
public partial class CompanyManagementView : UserControl
{
    /// <summary>
    /// Sets DataContext before InitializeComponent, so bindings start on the injected view model.
    /// </summary>
    public CompanyManagementView(CompanyManagementViewVM viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }
}
