/*
 * Code-behind that only loads the markup of LeaveApplyTurnOfTheYearView; the view is registered as
 * a singleton dependency under that view name.
 */
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// LeaveApplyTurnOfTheYearView.xaml 的互動邏輯
    /// </summary>
    [RegisterDependency(null, DependencyReuse.Singleton, null, ViewName = "LeaveApplyTurnOfTheYearView")]
    public partial class LeaveApplyTurnOfTheYearView : UserControl
    {
        public LeaveApplyTurnOfTheYearView()
        {
            InitializeComponent();
        }
    }
}
