/*
 * Extends the DataGrid combo-box column so that a cell can show its value as plain text read from
 * the row item, and so that typing or a right click can start an edit. When ElementDisplayPath is
 * set, GenerateElement returns a TextBlock bound to that path and hooks the cell's text-input and
 * right-button events. Those handlers put the cell into edit mode. GenerateEditingElement then
 * supplies the base ComboBox with a Space-key handler that opens and closes its drop-down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class CustomDataGridComboBoxColumn : DataGridComboBoxColumn
    {
        #region Propriétés

        /// <summary>
        /// Property path, relative to the row item, that is shown in display mode; null, the
        /// default, keeps the base column's own display element.
        /// </summary>
        public static readonly DependencyProperty ElementDisplayPathProperty =
            DependencyProperty.Register("ElementDisplayPath", typeof(string), typeof(CustomDataGridComboBoxColumn), new FrameworkPropertyMetadata(null));

        public string ElementDisplayPath
        {
            get { return (string)GetValue(ElementDisplayPathProperty); }
            set { SetValue(ElementDisplayPathProperty, value); }
        }

        #endregion


        #region Fonctions

        //-----------------------------
        // création de cellule
        //-----------------------------
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var cmbo = base.GenerateEditingElement(cell, dataItem) as ComboBox;

            cmbo.PreviewKeyDown += comboBox_PreviewKeyDown;
            cmbo.Loaded += comboBox_Loaded;
            return cmbo;
        }
        private void comboBox_Loaded(object sender, RoutedEventArgs e)
        {

        }
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (ElementDisplayPath != null)
            {
                var txt = new TextBlock();
                // The source is the row item itself, not the cell's DataContext; a null value and
                // a path that cannot be resolved both leave the text empty.
                txt.SetBinding(TextBlock.TextProperty, new Binding(ElementDisplayPath) { Source = dataItem, TargetNullValue = null, FallbackValue = null });

                // These preview handlers sit on the cell rather than on the TextBlock, so they see
                // input aimed at the cell and at anything inside it.
                cell.PreviewTextInput += cell_PreviewTextInput;
                cell.PreviewMouseRightButtonDown += cell_PreviewMouseRightButtonDown;

                return txt;
            }

            return base.GenerateElement(cell, dataItem);
        }
        //-----------------------------

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        private void cell_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridCell cell)
            {
                // Setting IsEditing switches the cell over to the ComboBox produced by
                // GenerateEditingElement.
                cell.IsEditing = true;
            }
        }

        private void cell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only input aimed at the cell itself begins an edit; the event is handed to
            // BeginEdit, which passes it on to the column's PrepareCellForEdit.
            if (e.OriginalSource is DataGridCell)
            {
                DataGridOwner.BeginEdit(e);
            }
        }

        private void comboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Afficher ou masquer la liste déroulante avec ESPACE
                if (e.Key == Key.Space)
                {
                    comboBox.IsDropDownOpen = !comboBox.IsDropDownOpen;

                }
            }

        }

        #endregion
    }
}
