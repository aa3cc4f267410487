/*
 * Hosts the settings screen and takes its SettingsViewVM from the constructor as DataContext, set
 * before InitializeComponent builds the XAML content.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Settings
{
    [RegisterDependency(ViewName = "SettingsView")]
    public partial class SettingsView : UserControl
    {
        public SettingsView(SettingsViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public SettingsViewVM ViewModel
        {
            set { DataContext = value; }
        }
    }
}
