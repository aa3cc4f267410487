/*
 * Hosts the object overview screen: the injected view model is set as DataContext before
 * InitializeComponent runs, so bindings in the markup resolve against it from the start.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview
{
    /// <summary>
    /// Interaktionslogik für ObjectOverviewView.xaml
    /// </summary>
    [RegisterDependency(ViewName = nameof(ObjectOverviewView))]
    public partial class ObjectOverviewView : UserControl
    {
        public ObjectOverviewView(ObjectOverviewViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public ObjectOverviewViewVM ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
