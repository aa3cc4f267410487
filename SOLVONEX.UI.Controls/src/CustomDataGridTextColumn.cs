/*
 * Lets each row decide whether its text cells can be edited. While IsReadOnlyBoundToDataItem is
 * true, GenerateEditingElement binds the editing TextBox's IsReadOnly to an IsReadOnly property on
 * the row item. PrepareCellForEdit then checks that flag so that an edit on such a row leaves the
 * text alone.
 */
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class CustomDataGridTextColumn : DataGridTextColumn
    {

        #region Propriétés
        /// <summary>
        /// Defaults to true, so the binding is applied unless a column switches it off.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyBoundToDataItemProperty =
            DependencyProperty.Register(nameof(IsReadOnlyBoundToDataItem), typeof(bool), typeof(CustomDataGridTextColumn), new PropertyMetadata(true));

        public bool IsReadOnlyBoundToDataItem
        {
            get { return (bool)GetValue(IsReadOnlyBoundToDataItemProperty); }
            set { SetValue(IsReadOnlyBoundToDataItemProperty, value); }
        }

        #endregion
        #region Fonctions

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {

            FrameworkElement baseElement = base.GenerateEditingElement(cell, dataItem);
            if (baseElement is TextBox element && IsReadOnlyBoundToDataItem)
            {
                element.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = dataItem });
                return element;
            }
            return baseElement;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            // For a read-only box, the event that started the edit is marked handled and the
            // current text is returned as the unedited value; this bypasses the base preparation
            // of the box, so the key that started the edit does not change the text.
            if (editingElement is TextBox element && element.IsReadOnly)
            {
                if (editingEventArgs != null)
                    editingEventArgs.Handled = true;
                return element.Text;
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }


        #endregion
    }
}
