/*
 * Code-behind for a page view that only loads its XAML layout; it is registered with singleton
 * reuse under its view name.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    [RegisterDependency(null, DependencyReuse.Singleton, ViewName = nameof(CheckRestTimesView))]
    public partial class CheckRestTimesView : UserControl
    {
        public CheckRestTimesView()
        {
            InitializeComponent();
        }
    }
}
