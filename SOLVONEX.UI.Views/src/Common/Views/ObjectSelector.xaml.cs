/*
 * Code-behind for the object selector popup. When the popup opens, focus moves to the search box
 * with its text selected. Enter in the search box moves focus to the tree. Losing keyboard focus
 * closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    /// Interaction logic for ObjectSelector.xaml
    /// </summary>
    public partial class ObjectSelector : UserControl
    {
        public ObjectSelector()
        {
            InitializeComponent();
            PART_Popup.Opened += PART_Popup_Opened;
            PART_Popup.IsKeyboardFocusWithinChanged += PART_Popup_IsKeyboardFocusWithinChanged;
        }
        private void PART_Popup_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!PART_Popup.IsKeyboardFocusWithin && PART_Popup.IsOpen)
            {
                // SetCurrentValue closes the popup without replacing a binding on IsOpen.
                PART_Popup.SetCurrentValue(Popup.IsOpenProperty, false);
            }
        }

        private void PART_Popup_Opened(object sender, System.EventArgs e)
        {
            // Selecting all makes the first key pressed replace the previous search text.
            PART_Search.Focus();
            PART_Search.SelectAll();
        }
        private void PART_Search_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter hands focus to the tree so the filtered items can be reached by keyboard.
            if (e.Key == Key.Enter)
            {
                PART_TreeView.Focus();
            }
        }
    }
}
