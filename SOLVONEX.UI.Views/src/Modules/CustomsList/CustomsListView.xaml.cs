/*
 * Hosts the customs list screen as a user control whose data context is the view model passed in
 * by dependency injection.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;


namespace SOLVONEX.UI.Views.Modules.CustomsList
{
    /// <summary>
    /// Interaction logic for CustomsListView.xaml
    /// </summary>
    [RegisterDependency(DependencyReuse.Singleton, ViewName = "CustomsListView")]
    public partial class CustomsListView : UserControl
    {
        public CustomsListView(CustomsListViewVM viewModel)
        {
            // The view model is assigned before InitializeComponent, so bindings created from the
            // XAML resolve against it straight away.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public CustomsListViewVM ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
