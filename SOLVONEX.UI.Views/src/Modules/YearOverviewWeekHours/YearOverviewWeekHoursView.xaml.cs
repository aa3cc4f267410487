/*
 * Code-behind for a singleton view that takes its view model through constructor injection and
 * uses it as the data context for its XAML bindings.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours
{
    /// <summary>
    /// Interaktionslogik für YearOverviewWeekHoursView.xaml
    /// </summary>
    [RegisterDependency(
        null,
        DependencyReuse.Singleton,
        ViewName = "YearOverviewWeekHoursView")]
    public partial class YearOverviewWeekHoursView : UserControl
    {
        public YearOverviewWeekHoursView(
            YearOverviewWeekHoursViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// The property can only be set; it assigns the view model as DataContext, and the
        /// constructor sets it before InitializeComponent.
        /// </summary>
        public YearOverviewWeekHoursViewVM ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
