using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Dialogs
{
    /// <summary>
    /// Interaktionslogik für ChangePasswordDialogView.xaml
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.CHANGE_PASSWORD_DIALOG_VIEW)]
    public partial class ChangePasswordDialogView : UserControl
    {
        /// <summary>
        /// The view model comes from the constructor and becomes DataContext before the bindings
        /// are created.
        /// </summary>
        public ChangePasswordDialogView(ChangePasswordDialogViewVM viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
