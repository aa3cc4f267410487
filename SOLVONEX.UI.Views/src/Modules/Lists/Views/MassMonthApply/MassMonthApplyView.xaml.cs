/*
 * Code-behind for the mass month-apply view, registered for dependency injection under its class
 * name; it only loads the XAML.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.MassMonthApply
{
    [RegisterDependency(ViewName = nameof(MassMonthApplyView))]
    public partial class MassMonthApplyView : UserControl
    {
        public MassMonthApplyView()
        {
            InitializeComponent();
        }
    }
}
