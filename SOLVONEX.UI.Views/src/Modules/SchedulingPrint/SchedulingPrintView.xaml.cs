/*
 * A print view whose injected view model becomes its data context.
 */
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;


namespace SOLVONEX.UI.Views.Modules.SchedulingPrint
{
    /// <summary>
    /// Interaction logic for SchedulingPrintView.xaml
    /// </summary>
    [RegisterDependency(ViewName = "SchedulingPrintView", Reuse = DependencyReuse.Transient)]
    public partial class SchedulingPrintView : UserControl
    {
        public SchedulingPrintViewVM ViewModel
        {
            set => DataContext = value;
        }

        public SchedulingPrintView(SchedulingPrintViewVM viewModel)
        {
            // The DataContext is assigned before InitializeComponent, so the bindings created
            // while the XAML loads already see the view model.
            ViewModel = viewModel;
            InitializeComponent();
        }
    }
}
