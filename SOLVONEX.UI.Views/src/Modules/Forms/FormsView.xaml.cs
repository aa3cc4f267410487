using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Modules.Forms
{
    [RegisterDependency(ViewName = ModuleViews.FORMS)]
    public partial class FormsView : UserControl
    {
        public FormsView(FormsViewVM viewModel)
        {
            // Set before InitializeComponent so the bindings resolve at once.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
