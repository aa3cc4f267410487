/*
 * Dialog view whose injected view model becomes its DataContext through the write-only ViewModel
 * property.
 */
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for CommentDialogView.xaml
/// </summary>
[RegisterDependency(ViewName = "CommentDialogView")]
public partial class CommentDialogView : UserControl
{
    public CommentDialogView(CommentDialogViewVM viewModel)
    {
        // Assigned before InitializeComponent, so markup bindings already find the data context.
        ViewModel = viewModel;
        InitializeComponent();
    }

    public CommentDialogViewVM ViewModel
    {
        set { DataContext = value; }
    }
}
