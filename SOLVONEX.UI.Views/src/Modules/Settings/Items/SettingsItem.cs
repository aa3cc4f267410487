/*
 * Holds one settings menu entry: a display name, the name of the view to show, and a view model
 * slot that the constructor leaves unset.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Settings.Items
{
    public class SettingsItem : BindableBase
    {
        public SettingsItem(string displayName, string viewName)
        {
            DisplayName = displayName;
            ViewName = viewName;
        }

        public string DisplayName { get; set; }

        public BindableBase ViewModel { get; set; }

        public string ViewName { get; set; }
    }
}
