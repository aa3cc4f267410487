/*
 * Code-behind that only loads the result view markup; no data context is set here.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.ReportingV2.Views
{
    /// <summary>
    /// Interaktionslogik für ResultView.xaml
    /// </summary>
    public partial class ResultView : UserControl
    {
        public ResultView()
        {
            InitializeComponent();
        }
    }
}
