/*
 * Modal picker that lists databases and returns the chosen database name. The static ShowDialog
 * builds the view model, shows the window over the main window, and reads the selection back.
 */
using System.Windows;
using System.Windows.Input;

namespace SOLVONEX.Shell.Windows
{
    /// <summary>
    /// Interaction logic for DatabaseSelectionWindow.xaml
    /// </summary>
    public partial class DatabaseSelectionWindow : Window
    {
        public DatabaseSelectionWindow()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Each pair's key is the label shown and its value is the database name returned. The
        /// default is preselected only when a name matches it exactly.
        /// </summary>
        public static string? ShowDialog(string? defaultDatabase, params KeyValuePair<string, string>[] databases)
        {
            DatabaseSelectionWindowVM vm = new DatabaseSelectionWindowVM();

            foreach (KeyValuePair<string, string> database in databases)
            {
                vm.Databases.Add(new DatabaseItem
                {
                    DisplayName = database.Key,
                    DatabaseName = database.Value
                });
            }

            vm.SelectedDatabaseItem = vm.Databases.FirstOrDefault(x => x.DatabaseName == defaultDatabase);

            var window = new DatabaseSelectionWindow
            {
                DataContext = vm,
                Owner = Application.Current.MainWindow,
            };

            // Null comes back when the dialog is closed any way other than the button, or when
            // nothing is selected.
            if (window.ShowDialog() == true && vm.SelectedDatabaseItem != null)
            {
                return vm.SelectedDatabaseItem.DatabaseName;
            }

            return null;


        }
    }
}
