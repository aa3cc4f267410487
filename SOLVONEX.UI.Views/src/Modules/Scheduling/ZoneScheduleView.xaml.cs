using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

/// <summary>
/// Interaction logic for ZoneScheduleView.xaml
/// </summary>
public partial class ZoneScheduleView : UserControl
{
    /// <summary>
    /// Code-behind only. The data context is set from outside.
    /// </summary>
    public ZoneScheduleView()
    {
        InitializeComponent();
    }
}
