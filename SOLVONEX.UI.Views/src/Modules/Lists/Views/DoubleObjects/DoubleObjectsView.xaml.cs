/*
 * Code-behind that only loads the XAML of the view registered as DoubleObjectsView.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.DoubleObjects;

[RegisterDependency(ViewName = "DoubleObjectsView")]
public partial class DoubleObjectsView : UserControl
{
    public DoubleObjectsView()
    {
        InitializeComponent();
    }
}
