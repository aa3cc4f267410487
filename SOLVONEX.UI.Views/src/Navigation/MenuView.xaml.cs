using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Navigation
{
    /// <summary>
    /// Interaktionslogik für MenuView.xaml
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.MENU_VIEW)]
    public partial class MenuView : UserControl
    {
        public MenuView(MenuViewVM viewModel)
        {
            // DataContext is assigned before InitializeComponent, so the XAML bindings resolve
            // against the view model on the first load.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
