using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    ///     Interaction logic for DevisionManagerSelector.xaml
    /// </summary>
    public partial class DevisionManagerSelector : UserControl
    {
        /// <summary>
        /// The layout is an empty grid, so this control displays nothing.
        /// </summary>
        public DevisionManagerSelector()
        {
            InitializeComponent();
        }
    }
}
