/*
 * WPF user control code-behind that adds no behavior beyond loading its markup-defined content.
 */
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    ///     Interaction logic for DevisionManagerSelector.xaml
    /// </summary>
    public partial class DevisionManagerSelector : UserControl
    {
        public DevisionManagerSelector()
        {
            // Builds the content declared in the XAML; without this call the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
