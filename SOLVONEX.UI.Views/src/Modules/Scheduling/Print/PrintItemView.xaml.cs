/*
 * Code-behind for a partial view class; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Print
{
    public partial class PrintItemView
    {
        public PrintItemView()
        {
            InitializeComponent();
        }
    }
}
