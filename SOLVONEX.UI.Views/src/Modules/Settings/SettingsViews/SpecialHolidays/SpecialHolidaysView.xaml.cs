/*
 * Hosts the special-holidays settings screen under the view name SpecialHolidaysView, which
 * SettingsViewVM passes to region navigation; its view model becomes DataContext before
 * InitializeComponent.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.SpecialHolidays
{
    [RegisterDependency(ViewName = "SpecialHolidaysView")]
    public partial class SpecialHolidaysView : UserControl
    {
        public SpecialHolidaysView(SpecialHolidaysViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public SpecialHolidaysViewVM ViewModel
        {
            set { DataContext = value; }
        }
    }
}
