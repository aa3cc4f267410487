/*
 * Code-behind for a dialog view that binds to whatever object the DialogRegion carries as its
 * context and opens its SelectionBox drop-down while the text box holds text.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Prism.Navigation.Regions;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Dialogs
{
    /// <summary>
    /// Interaktionslogik für DuplicateEmployeeView.xaml
    /// </summary>
    [RegisterDependency(ViewName = "DuplicateEmployeeView")]
    public partial class DuplicateEmployeeView : UserControl, IRegionMemberLifetime
    {
        public DuplicateEmployeeView()
        {
            // Set before InitializeComponent so the XAML bindings resolve against the region
            // context from the start.
            DataContext = ServiceLocator.Current.GetInstance<IRegionManager>().Regions["DialogRegion"].Context;
            InitializeComponent();
        }

        /// <summary>
        /// Returning false lets Prism remove the view from the region on deactivation instead of
        /// keeping it.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            SelectionBox.IsDropDownOpen = !string.IsNullOrWhiteSpace(textBox.Text);
        }
    }
}
