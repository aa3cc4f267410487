/*
 * Hosts the loading dialog, receiving its view model through the constructor and binding to it as
 * the DataContext.
 */
#nullable disable

using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Dialogs;

[RegisterDependency(ViewName = "LoadingDialogView")]
public partial class LoadingDialogView : UserControl
{
    public LoadingDialogView(ILoadingDialogService viewModel)
    {     
        // Setting this before InitializeComponent lets markup bindings resolve against the view
        // model as soon as they are created.
        ViewModel = viewModel;
        InitializeComponent();
    }

    public ILoadingDialogService ViewModel
    {
        set 
        { 
            DataContext = value;
        }
    }
}
