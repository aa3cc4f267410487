/*
 * Code-behind for a company picker built from a popup with a search box and a tree view. Opening
 * the popup puts the cursor in the search box with its text selected, the Down key moves focus
 * into the tree, and the popup closes itself once keyboard focus leaves it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    /// Interaktionslogik für CompanySelector.xaml
    /// </summary>
    public partial class CompanySelector : UserControl
    {
        public CompanySelector()
        {
            InitializeComponent();
            PART_Popup.Opened += PART_Popup_Opened;
            PART_Popup.IsKeyboardFocusWithinChanged += PART_Popup_IsKeyboardFocusWithinChanged;
        }

        private void PART_Popup_IsKeyboardFocusWithinChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Runs whenever focus enters or leaves; only the loss of focus while the popup is open
            // closes it, and SetCurrentValue keeps any binding on IsOpen in place.
            if (!PART_Popup.IsKeyboardFocusWithin && PART_Popup.IsOpen)
                PART_Popup.SetCurrentValue(Popup.IsOpenProperty, false);
        }

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            PART_Search.Focus();
            // Selecting the existing text lets the next keystroke replace the old search term.
            PART_Search.SelectAll();
        }

        private void PART_Search_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
                PART_TreeView.Focus();
        }
    }
}
