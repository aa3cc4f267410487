/*
 * Holds the list and selection that DatabaseSelectionWindow.ShowDialog fills before assigning it
 * as DataContext.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace SOLVONEX.Shell.Windows
{
    public class DatabaseSelectionWindowVM : BindableBase
    {
        public DatabaseItem? SelectedDatabaseItem { get; set; } = null;
        public ObservableCollection<DatabaseItem> Databases { get; set; } = new();

    }

    /// <summary>
    /// One list entry: the text to show and the database name handed back.
    /// </summary>
    public class DatabaseItem : BindableBase
    {
        public string? DisplayName { get; set; }
        public string? DatabaseName { get; set; }
    }
}
