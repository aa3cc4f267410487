/*
 * Data grid column whose cells show a DayRowItem's hours reason, or its custom substitute reason
 * when IsFiltered is set, and which edits through a SubstituteAssistantControl. Typing a letter or
 * digit in a cell that is not editing puts the cell into edit mode.
 */
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public class DataGridSubstituteAssistantColumn : DataGridColumn
{
    public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register(nameof(IsFiltered), typeof(bool), typeof(DataGridSubstituteAssistantColumn), new PropertyMetadata(false));
    public bool IsFiltered { get => (bool)GetValue(IsFilteredProperty); set => SetValue(IsFilteredProperty, value); }

    private void cell_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        DataGridCell cell = sender as DataGridCell;
        // KeyConverter yields a one-character string only for single-character keys. For example,
        // Key.A gives "A" and starts editing, while Key.Tab gives "Tab" and is ignored.
        string key = new KeyConverter().ConvertToString(e.Key);
        if (!cell.IsEditing && key.Length == 1 && char.IsLetterOrDigit(key[0]))
        {
            cell.IsEditing = true;
        }
    }

    /// <summary>
    /// The control receives the cell itself together with the row and the IsFiltered flag.
    /// </summary>
    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        => new SubstituteAssistantControl
        {
            IsFiltered = IsFiltered,
            DataContext = dataItem,
            Cell = cell,
        };

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        var textBlock = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            DataContext = dataItem,
            FontSize = 10.0d,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        // IsFiltered is read when the element is generated, so text and tooltip always show the
        // same property.
        textBlock.SetBinding(TextBlock.TextProperty, IsFiltered ? new Binding(nameof(DayRowItem.CustomSubstituteReason)) : new Binding(nameof(DayRowItem.HoursReason)));
        textBlock.SetBinding(FrameworkElement.ToolTipProperty, IsFiltered ? new Binding(nameof(DayRowItem.CustomSubstituteReason)) : new Binding(nameof(DayRowItem.HoursReason)));

        // Removing before adding keeps a single handler per cell when elements are regenerated.
        cell.PreviewKeyDown -= cell_PreviewKeyDown;
        cell.PreviewKeyDown += cell_PreviewKeyDown;

        return textBlock;
    }
}
