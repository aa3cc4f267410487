/*
 * A transient view that receives its ScheduleSummaryViewVM through constructor injection. The
 * write-only ViewModel property only sets DataContext, and it runs before InitializeComponent so
 * bindings start with the view model.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for ScheduleSummaryView.xaml
/// </summary>
[RegisterDependency(DependencyReuse.Transient, ViewName = "ScheduleSummaryView")]
public partial class ScheduleSummaryView : UserControl
{
    public ScheduleSummaryView(ScheduleSummaryViewVM viewModel)
    {
        ViewModel = viewModel;
        InitializeComponent();
    }

    public ScheduleSummaryViewVM ViewModel { set => DataContext = value; }
}
