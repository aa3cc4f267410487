using System.Windows;
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Navigation
{
    /// <summary>
    /// Interaktionslogik für LoginView.xaml
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.LOGIN_VIEW)]
    public partial class LoginView : UserControl
    {
        private readonly LoginViewVM _viewModel;

        public LoginView(LoginViewVM viewModel)
        {
            DataContext = _viewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed over on every change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = PasswordBox.Password;
        }
    }
}
