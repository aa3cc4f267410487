using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Dialogs
{
    /// <summary>
    /// Interaktionslogik für BugReportDialogView.xaml
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.BUG_REPORT_DIALOG_VIEW)]
    public partial class BugReportDialogView : UserControl
    {
        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings resolve against the view
        /// model from the start.
        /// </summary>
        public BugReportDialogView(BugReportDialogViewVM viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
