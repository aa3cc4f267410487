using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// Shown in the lists' display region, whose data context is the selected list's view model.
    /// </summary>
    [RegisterDependency(ViewName = nameof(ExportCostUnitZeroCheckView))]
    public partial class ExportCostUnitZeroCheckView : UserControl
    {
        public ExportCostUnitZeroCheckView()
        {
            InitializeComponent();
        }
    }
}
