using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

/// <summary>
/// Interaction logic for SchedulingView.xaml ("Stundenlisten")
/// </summary>
[RegisterDependency(ViewName = ModuleViews.SCHEDULING)]
public partial class SchedulingView : UserControl
{
    public SchedulingView(SchedulingViewVM viewModel)
    {
        // Set before InitializeComponent so the XAML bindings find the view model as the tree is
        // built.
        DataContext = viewModel;
        InitializeComponent();
    }
}
