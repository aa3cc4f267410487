/*
 * Code-behind for the employee announcement form view; it only loads its XAML and registers under
 * its class name.
 */
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Modules.Forms.Views
{
    [RegisterDependency(ViewName = nameof(EmployeeAnnouncementView))]
    public partial class EmployeeAnnouncementView : UserControl
    {
        public EmployeeAnnouncementView()
        {
            InitializeComponent();
        }
    }
}
