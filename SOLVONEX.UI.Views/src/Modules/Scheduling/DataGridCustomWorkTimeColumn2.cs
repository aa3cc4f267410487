/*
 * Defines a data grid column for a DayRowItem's custom work time or, when IsSubstitutionCustomWork
 * is set, its custom substitution reason. The display element is a small trimmed text block bound
 * to the matching DayRowItem property. The editing element is a button that publishes a
 * ShowCustomWorkTimeDialogEvent through the event aggregator, carrying the row as region context.
 * The flag chooses both the bindings and the dialog view named by the event.
 */
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public partial class DataGridCustomWorkTimeColumn2 : DataGridColumn
{
    public static readonly DependencyProperty IsSubstitutionCustomWorkProperty = DependencyProperty.Register(nameof(IsSubstitutionCustomWork), typeof(bool), typeof(DataGridCustomWorkTimeColumn2), new PropertyMetadata(false));

    /// <summary>
    /// Carries the row to subscribers of IShowUserDialogEvent. This constructor leaves Args unset.
    /// </summary>
    public class ShowCustomWorkTimeDialogEvent : IShowUserDialogEvent
    {
        public string TargetView => IsSubstitutionCustomWork ? "CustomSubstitutionDialogView" : "CustomWorkTimeDialogView";
        public bool IsSubstitutionCustomWork { get; }
        public NavigationParameters Args { get; }
        public object RegionContext { get; }

        public ShowCustomWorkTimeDialogEvent(DayRowItem dataItem, bool isSubstitutionCustomWork)
        {
            RegionContext = dataItem;
            IsSubstitutionCustomWork = isSubstitutionCustomWork;
        }
    }

    public bool IsSubstitutionCustomWork { get => (bool)GetValue(IsSubstitutionCustomWorkProperty); set => SetValue(IsSubstitutionCustomWorkProperty, value); }
    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        var editButton = new Button
        {
            DataContext = dataItem,
        };
        editButton.Content = "Ändern...";
        editButton.Command = new DelegateCommand(() =>
        {
            // DataContext is read when the button is clicked rather than when it is built, so the
            // row current at click time is sent.
            var rowItem = (editButton.DataContext as DayRowItem);

            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowCustomWorkTimeDialogEvent(rowItem, IsSubstitutionCustomWork));
        });
        return editButton;
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        TextBlock reutrnValue = new()
        {
            DataContext = dataItem,
            FontSize = 10,
            TextTrimming = TextTrimming.CharacterEllipsis,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The binding path is chosen when the element is generated, so a later change of
        // IsSubstitutionCustomWork only affects cells generated afterwards.
        reutrnValue.SetBinding(TextBlock.TextProperty, new Binding(IsSubstitutionCustomWork ? nameof(DayRowItem.CustomSubstituteReason) : nameof(DayRowItem.CustomWorkTimeDisplay)));
        reutrnValue.SetBinding(FrameworkElement.ToolTipProperty, new Binding(IsSubstitutionCustomWork ? nameof(DayRowItem.CustomSubstituteReason) : nameof(DayRowItem.CustomWorkTimeToolTip)));

        // Detaching first keeps the handler attached once, since GenerateElement can run again for
        // the same cell.
        cell.PreviewKeyDown -= Cell_PreviewKeyDown;
        cell.PreviewKeyDown += Cell_PreviewKeyDown;
        ((DayRowItem)cell.DataContext).DayRowsToSyncDetailItems = null;

        return reutrnValue;
    }
}
