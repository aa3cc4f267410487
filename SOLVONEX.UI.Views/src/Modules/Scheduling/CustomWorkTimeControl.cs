/*
 * Edits the substitution or non-substitution addition detail items of the DayRowItem in its
 * DataContext, in a popup or, when the template has no popup, a user dialog. OnApplyTemplate finds
 * the template parts, wires the handlers, and copies the day row's items of the kind chosen by
 * IsSubstitution into a local collection, adding a blank item when there are none. Accepting
 * commits the grid edit, deletes incomplete items, copies the edited kind onto
 * DayRowsToSyncDetailItems, refreshes sums and reasons, and closes. Rejecting rolls back each
 * local item's changes; both paths clear DayRowsToSyncDetailItems when a day row is present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls.Extensions;
using SOLVONEX.UI.Views.Dialogs.Events;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public class CustomWorkTimeControl : Control
{
    public static readonly DependencyProperty RowLabelProperty = DependencyProperty.Register(nameof(RowLabel), typeof(string), typeof(CustomWorkTimeControl), new PropertyMetadata(null));

    /// <summary>
    /// Holds only the day row's items whose IsSubstitution matches this control's; it is replaced
    /// in OnApplyTemplate and cleared after an accept.
    /// </summary>
    public static readonly DependencyProperty AdditionDetailItemsProperty = DependencyProperty.Register(nameof(AdditionDetailItems), typeof(ObservableCollection<AdditionDetailItem>), typeof(CustomWorkTimeControl), new PropertyMetadata(null));
    /// <summary>
    /// Chooses which kind of detail item is listed, added, copied to sync targets and refreshed;
    /// each filter compares it with the item's own IsSubstitution.
    /// </summary>
    public static readonly DependencyProperty IsSubstitutionProperty = DependencyProperty.Register(nameof(IsSubstitution), typeof(bool), typeof(CustomWorkTimeControl), new PropertyMetadata(false));

    static CustomWorkTimeControl()
    {
        // Makes the theme style for this type supply the template, which must contain the PART_
        // elements looked up by name in OnApplyTemplate.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomWorkTimeControl), new FrameworkPropertyMetadata(typeof(CustomWorkTimeControl)));
    }

    public ObservableCollection<AdditionDetailItem> AdditionDetailItems
    {
        get => (ObservableCollection<AdditionDetailItem>)GetValue(AdditionDetailItemsProperty);
        set => SetValue(AdditionDetailItemsProperty, value);
    }



    public bool IsSubstitution
    {
        get => (bool)GetValue(IsSubstitutionProperty);
        set => SetValue(IsSubstitutionProperty, value);
    }


    public IList<S_CraftTypes> CraftTypes { get; set; }

    public Button PART_AcceptButton { get; set; }

    public Button PART_AddAdditionDetailButton { get; set; }

    public DataGrid PART_AdditionDetailDataGrid { get; set; }

    public ToggleButton PART_Button { get; set; }

    public Button PART_CancelButton { get; set; }

    public Grid PART_MainGrid { get; set; }

    public Popup PART_Popup { get; set; }
    public string RowLabel
    {
        get => (string)GetValue(RowLabelProperty);
        set => SetValue(RowLabelProperty, value);
    }

    /// <summary>
    /// Subscribed only when the template has a popup, so moving focus out of it counts as Cancel.
    /// </summary>
    void PART_Popup_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // If the focus leaves the open popup, cancel the changes
        if (PART_Popup.IsOpen && !(bool)e.NewValue)
        {
            RejectChangesAndClose();
        }
    }

    private void CustomWorkTimeControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // The order of this array is the Tab cycle inside the popup.
        var focusableElements = new FrameworkElement[] { PART_AddAdditionDetailButton, PART_AdditionDetailDataGrid, PART_AcceptButton, PART_CancelButton };
        switch (e.Key)
        {
            case Key.Tab:
                if (PART_Popup != null)
                {
                    // Example: with focus in the grid (index 1), Tab moves to the accept button;
                    // from the cancel button, or with none of the four focused, it wraps to the
                    // add button. Marking the key handled keeps Tab from leaving the popup, which
                    // would reject the changes through the focus handler. Without a popup the key
                    // falls through to normal navigation.
                    var currentFocusedElement = focusableElements.FirstOrDefault(x => x.IsKeyboardFocusWithin);
                    FrameworkElement newFocus;
                    if (currentFocusedElement == null || currentFocusedElement.Equals(focusableElements.Last()))
                    {
                        newFocus = focusableElements.First();
                    }
                    else
                    {
                        newFocus = focusableElements[Array.IndexOf(focusableElements, currentFocusedElement) + 1];
                    }

                    if (newFocus != null && !newFocus.IsKeyboardFocusWithin)
                    {
                        newFocus.Focus();
                    }

                    e.Handled = true;
                    return;
                }
                break;

            // Enter accepts even while a cell is being edited, because AcceptChangesAndClose
            // commits the grid edit first.
            case Key.Enter:
                AcceptChangesAndClose();
                e.Handled = true;
                break;

            case Key.Escape:
                RejectChangesAndClose();
                e.Handled = true;
                break;
        }
    }

    private void PART_AcceptButton_Click(object sender, RoutedEventArgs e)
    {
        AcceptChangesAndClose();
    }

    private void PART_AddAdditionDetailButton_Click(object sender, RoutedEventArgs e)
    {
        // The new item goes into both the day row's list and the local list. The row to focus is
        // the item's position in the day row's list.
        if (DataContext is not DayRowItem dayRowItem) return;
        var newItem = new AdditionDetailItem(dayRowItem, null, IsSubstitution);
        if (IsSubstitution)
        {
            // Preselects the first craft type flagged as substitution; it stays null if no such
            // type exists.
            newItem.SelectedCraftType = newItem.CraftTypes.FirstOrDefault(x => x.IsSubstitution);
        }
        dayRowItem.AdditionDetailItems.Add(newItem);
        AdditionDetailItems.Add(newItem);
        var newRow = dayRowItem.AdditionDetailItems.IndexOf(newItem);
        FocusFirstColumnOfRow(newRow);
    }

    private void PART_AdditionDetailDataGrid_Loaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribes so the first row is focused only on the first load.
        PART_AdditionDetailDataGrid.Loaded -= PART_AdditionDetailDataGrid_Loaded;
        FocusFirstColumnOfRow(0);
    }

    private void PART_CancelButton_Click(object sender, RoutedEventArgs e)
    {
        RejectChangesAndClose();
    }

    private void PART_Popup_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Escape when PART_Popup.IsOpen:
                RejectChangesAndClose();
                break;
        }
    }

    private void PART_Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Contains compares exact types, so a click whose source is a subclass or any other
        // element is marked handled and goes no further.
        Type[] allowedTypes =
        {
                typeof(TextBox),
                typeof(ComboBox),
                typeof(Button),
                typeof(DataGrid),
            };
        var type = e.Source.GetType();
        if (!allowedTypes.Contains(type))
        {
            e.Handled = true;
        }
    }

    private void AcceptChangesAndClose()
    {
        try
        {
            // Pushes a pending cell edit into the items before they are checked; an exception here
            // is swallowed so the popup still closes.
            PART_AdditionDetailDataGrid?.CommitEdit();
        }
        catch (Exception)
        {
            // ignored
        }

        var dayRowItem = DataContext as DayRowItem;
        if (dayRowItem != null)
        {
            // && binds tighter than ||, so an item is deleted when it is a substitution without a
            // substitute item or a non-substitution without a craft type. Both kinds are checked,
            // not just the edited one.
            var emptyCraftTypes = dayRowItem.AdditionDetailItems.Where(x => x.IsSubstitution && x.SelectedSubstituteItem == null || !x.IsSubstitution && x.SelectedCraftType == null).ToArray();
            foreach (var item in emptyCraftTypes)
            {
                item.DeleteDetail();
            }

            // Copying happens only when sync targets are set and at least one item of the edited
            // kind survives; if all were deleted, the targets keep their old items.
            if (dayRowItem.DayRowsToSyncDetailItems is { } && dayRowItem.AdditionDetailItems.Any(x => x.IsSubstitution == IsSubstitution))
            {
                var replicationTarget = dayRowItem.DayRowsToSyncDetailItems;
                foreach (var target in replicationTarget.ToArray())
                {
                    // Each target loses all its items of the edited kind and gets a fresh copy of
                    // every source item. The copy is added to the target before its fields are
                    // set, and shortenings are always applied to copies.
                    var outdatedItems = target.AdditionDetailItems.Where(x => x.IsSubstitution == IsSubstitution).ToArray();
                    foreach (var item in outdatedItems)
                    {
                        item.DeleteDetail();
                    }

                    var updatedItems = dayRowItem.AdditionDetailItems.Where(x => x.IsSubstitution == IsSubstitution).ToArray();
                    foreach (var item in updatedItems)
                    {
                        var replic = new AdditionDetailItem(target, null, IsSubstitution);
                        target.AdditionDetailItems.Add(replic);
                        replic.SelectedCraftType = item.SelectedCraftType;
                        replic.BeginTime = item.BeginTime;
                        replic.EndTime = item.EndTime;
                        replic.WorkBreak = item.WorkBreak;
                        replic.WorkBreakNight = item.WorkBreakNight;
                        replic.HoursTotal = item.HoursTotal;
                        replic.Reason = item.Reason;
                        replic.SelectedSubstituteItem = item.SelectedSubstituteItem;
                        replic.ApplyShortenings();
                    }

                    // A holiday with no real hours item and no hours target becomes productive
                    // when an added non-substitution item has a craft type that is not
                    // unproductive (a null craft type also passes, since null != true) and the day
                    // has no substitution items at all.
                    if (!IsSubstitution && target.Day.DayType == DayType.Holiday && target.SelectedHoursRealItem is null && !target.HasHoursTarget)
                    {
                        // Is non unproductive detail item added?
                        if (target.AdditionDetailItems.Any(x => !x.IsSubstitution && x.SelectedCraftType?.IsUnproductive != true))
                        {
                            // Are all detail items non substitution?
                            if (target.AdditionDetailItems.All(x => !x.IsSubstitution))
                            {
                                target.SetProductive();
                            }
                        }
                    }
                    if (IsSubstitution)
                    {
                        target.RefreshCustomSubstituteReason();
                        foreach (var item in target.AdditionDetailItems.Where(x => x.IsSubstitution && x.SelectedSubstituteItem != null).ToArray())
                        {
                            item.AssureVtInHoursReasonOfVtSources();
                        }
                    }

                    target.RefreshAdditionSumFromAdditionDetails();
                    target.OnRefreshCraftTypeDetails();
                }
            }

            // On the own row only items with HasChanges get shortenings applied, unlike the copies
            // above.
            var changedItems = dayRowItem.AdditionDetailItems.Where(x => x.IsSubstitution == IsSubstitution && x.HasChanges).ToArray();
            foreach (var item in changedItems)
            {
                item.ApplyShortenings();
            }

            if (!IsSubstitution && dayRowItem.Day.DayType == DayType.Holiday && dayRowItem.SelectedHoursRealItem is null && !dayRowItem.HasHoursTarget)
            {
                // Is non unproductive detail item added?
                if (dayRowItem.AdditionDetailItems.Any(x => !x.IsSubstitution && x.SelectedCraftType?.IsUnproductive != true))
                {
                    // Are all detail items non substitution?
                    if (dayRowItem.AdditionDetailItems.All(x => !x.IsSubstitution))
                    {
                        dayRowItem.SetProductive();
                    }
                }
            }
            dayRowItem.RefreshAdditionSumFromAdditionDetails();
            dayRowItem.OnRefreshCraftTypeDetails();
            if (IsSubstitution)
            {
                dayRowItem.RefreshCustomSubstituteReason();
                foreach (var item in dayRowItem.AdditionDetailItems.Where(x => x.IsSubstitution && x.SelectedSubstituteItem != null).ToArray())
                {
                    item.AssureVtInHoursReasonOfVtSources();
                }
            }


            // Cleared so a later accept does not write into the same targets again.
            dayRowItem.DayRowsToSyncDetailItems = null;
        }


        // If there is a popup, close it. Otherwise, close the dialog
        if (PART_Popup != null)
        {
            // SetCurrentValue closes the popup without replacing a binding on IsOpen.
            PART_Popup.SetCurrentValue(Popup.IsOpenProperty, false);
        }
        else
        {
            CloseUserDialog();
        }


        // Runs after closing: the items stay in the day row's list, but their callback into this
        // control is dropped and the local list is emptied.
        foreach (var item in AdditionDetailItems)
        {
            item.RemoveAction = null;
        }
        AdditionDetailItems.Clear();

        // Time conflicts are rechecked after every accept that had a day row, including one where
        // nothing changed.
        dayRowItem?.Parent.ZoneScheduleSettings.CheckTimeConflicts();
    }

    private void CloseUserDialog()
    {
        // No popup means the control is hosted in a user dialog, so closing is requested by
        // publishing CloseUserDialogEvent through the Prism event aggregator.
        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        eventAggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent());
    }

    private void FocusFirstColumnOfRow(int row)
    {
        try
        {
            // Focuses the given row's first cell, if found, and starts editing the grid's current
            // cell. Exceptions are swallowed, so a row that cannot be reached is silently skipped.
            var cell = PART_AdditionDetailDataGrid.GetCell(row, 0);
            cell?.Focus();
            PART_AdditionDetailDataGrid.BeginEdit();
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Given to each local item as its RemoveAction; it removes the item only from the local list.
    /// </summary>
    private void RemoveAction(AdditionDetailItem itemToRemove)
    {
        AdditionDetailItems.Remove(itemToRemove);
    }

    /// <summary>
    /// Precondition: DataContext must already be a DayRowItem, and the button and grid parts must
    /// exist. The direct casts give null for a missing part, and subscribing to its Click then
    /// throws. Only the popup is optional.
    /// </summary>
    public override void OnApplyTemplate()
    {
        // Renaming members may break the control
        PART_Popup = Template.FindName(nameof(PART_Popup), this) as Popup;
        if (PART_Popup != null)
        {
            PART_Popup.PreviewMouseDown += PART_Popup_PreviewMouseDown;
            PART_Popup.PreviewKeyDown += PART_Popup_PreviewKeyDown;
            PART_Popup.IsKeyboardFocusWithinChanged += PART_Popup_IsKeyboardFocusWithinChanged;
        }

        PART_Button = (ToggleButton)Template.FindName(nameof(PART_Button), this);
        PART_CancelButton = (Button)Template.FindName(nameof(PART_CancelButton), this);
        PART_AcceptButton = (Button)Template.FindName(nameof(PART_AcceptButton), this);
        PART_AcceptButton.Click += PART_AcceptButton_Click;
        PART_CancelButton.Click += PART_CancelButton_Click;
        PART_AddAdditionDetailButton = (Button)Template.FindName(nameof(PART_AddAdditionDetailButton), this);
        PART_AdditionDetailDataGrid = (DataGrid)Template.FindName(nameof(PART_AdditionDetailDataGrid), this);
        var dayRowItem = (DayRowItem)DataContext;
        // SetCurrentValue replaces the list without clearing a binding on the property.
        SetCurrentValue(AdditionDetailItemsProperty, new ObservableCollection<AdditionDetailItem>());
        foreach (var item in dayRowItem.AdditionDetailItems.Where(x => x.IsSubstitution == IsSubstitution))
        {
            item.RemoveAction = RemoveAction;
            AdditionDetailItems.Add(item);
        }
        // With no items of the edited kind, a blank one is added at once through the add-button
        // handler, before that handler is hooked to the button.
        if (AdditionDetailItems.Count == 0)
        {
            PART_AddAdditionDetailButton_Click(null, null);
        }
        PART_AdditionDetailDataGrid.Loaded += PART_AdditionDetailDataGrid_Loaded;
        PART_AddAdditionDetailButton.Click += PART_AddAdditionDetailButton_Click;
        PART_MainGrid = (Grid)Template.FindName(nameof(PART_MainGrid), this);
        RefreshLabel();

        PreviewKeyDown += CustomWorkTimeControl_PreviewKeyDown;
    }

    private void RefreshLabel()
    {
        var dayRowItem = DataContext as DayRowItem;
        // Set once when the template is applied; later changes to CustomWorkTimeDisplay do not
        // update it here.
        RowLabel = dayRowItem != null ? dayRowItem.CustomWorkTimeDisplay : string.Empty;
    }

    private void RejectChangesAndClose()
    {
        if (DataContext is DayRowItem dayRowItem)
        {
            // Only items of the edited kind are rolled back. Unlike an accept, the local list and
            // the items' RemoveAction are left as they are.
            foreach (var item in AdditionDetailItems)
            {
                item.RejectChanges();
            }
            dayRowItem.DayRowsToSyncDetailItems = null;
        }

        // If there is a popup, close it. Otherwise, close the dialog
        if (PART_Popup != null)
        {
            PART_Popup.SetCurrentValue(Popup.IsOpenProperty, false);
        }
        else
        {
            CloseUserDialog();
        }
    }
}
