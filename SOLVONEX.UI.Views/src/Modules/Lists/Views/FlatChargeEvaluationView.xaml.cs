/*
 * Code-behind that only loads the flat-charge evaluation markup; the view is registered as a
 * singleton dependency under the view name FlatChargeEvaluationView.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// FlatChargeEvaluationView.xaml 的互動邏輯
    /// </summary>
    [RegisterDependency(null, DependencyReuse.Singleton, null, ViewName = "FlatChargeEvaluationView")]
    public partial class FlatChargeEvaluationView : UserControl
    {
        public FlatChargeEvaluationView()
        {
            InitializeComponent();
        }
    }
}
