/*
 * View for the version dialog, registered under the name VersionDialogView; it takes its view
 * model from the constructor and uses it as DataContext.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Dialogs
{
    [RegisterDependency(ViewName = "VersionDialogView")]
    /// <summary>
    /// Interaktionslogik für VersionLogView.xaml
    /// </summary>
    public partial class VersionLogView : UserControl
    {
        public VersionLogView(VersionLogViewVM viewModel)
        {
            // Set before InitializeComponent so bindings declared in XAML already find the view
            // model when they are built.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public VersionLogViewVM ViewModel { set => DataContext = value; }
    }
}
