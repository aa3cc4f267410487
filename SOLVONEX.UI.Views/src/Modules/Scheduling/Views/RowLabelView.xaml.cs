using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for RowLabelView.xaml
/// </summary>
public partial class RowLabelView : UserControl
{
    /// <summary>
    /// Plain view with no registration or view model.
    /// </summary>
    public RowLabelView()
    {
        InitializeComponent();
    }
}
