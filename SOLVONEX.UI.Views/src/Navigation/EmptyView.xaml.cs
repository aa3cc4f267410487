using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Navigation
{
    /// <summary>
    /// Placeholder a region shows when nothing is selected (e.g. the settings page).
    /// </summary>
    [RegisterDependency(ViewName = WellKnownViews.EMPTY_VIEW)]
    public partial class EmptyView : UserControl
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
