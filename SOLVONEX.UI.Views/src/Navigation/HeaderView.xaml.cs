using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Navigation
{
    /// <summary>
    /// Interaktionslogik für HeaderView.xaml
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.HEADER_VIEW)]
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// DataContext is assigned before InitializeComponent, so the XAML bindings resolve against
        /// the view model on the first load.
        /// </summary>
        public HeaderView(HeaderViewVM viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
