/*
 * Edits a data-grid cell's hours reason through a text box and a popup that lists SubstituteItem
 * entries, which can be searched, written into the text as a "VT" reference, or approved.
 * OnApplyTemplate looks up the named template parts, creates the commands, adds F3–F5 key bindings
 * and attaches every handler, so nothing responds before the template is applied. The popup's open
 * state follows PART_PopupToggle, and every close path goes through TogglePopup to keep the two in
 * step. Cell is the hosting DataGridCell, which CancelEdit uses to end the grid's edit once the
 * popup is closed.
 */
using SOLVONEX.SharedLibrary;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using System.Printing;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Timer = System.Timers.Timer;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public class SubstituteAssistantControl : Control, IDataGridColumnEditControl
{
   static SubstituteAssistantControl()
   {
      // Makes WPF pick up a style keyed on this type, which supplies the template holding the
      // PART_ elements.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SubstituteAssistantControl), new FrameworkPropertyMetadata(typeof(SubstituteAssistantControl)));
   }

   #region Properties
   public DelegateCommand ApproveAllSelectedAllZonesCommand { get; set; }

   public DelegateCommand ApproveAllSelectedCommand { get; set; }
   private ICommand ApproveCommand { get; set; }

   public DataGridCell Cell { get; set; }

   /// <summary>
   /// Null until the template is applied or if the template has no reason box.
   /// </summary>
   public string EditedValue => PART_HoursReasonBox?.Text;

   public bool IsFiltered { get; set; }

   public Button PART_ApplyButton { get; private set; }

   public Button PART_ApproveButton { get; private set; }

   public Button PART_ApproveSelectedButton { get; private set; }

   public Button PART_CloseButton { get; private set; }

   public TextBox PART_HoursReasonBox { get; private set; }

   public Popup PART_Popup { get; private set; }

   public Grid PART_PopupGrid { get; set; }

   public ToggleButton PART_PopupToggle { get; private set; }

   public TextBox PART_Search { get; private set; }

   public ListBox PART_SubstituteList { get; private set; }
   private ICommand TogglePopupCommand { get; set; }
   #endregion

   #region Event Handlers
   /// <summary>
   /// Attached to the popup, not the control: when keyboard focus leaves the popup, the popup
   /// closes.
   /// </summary>
   private void SubstituteAssistantControl_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
   {
      if (!(bool)e.NewValue)
      {
         if (PART_Popup?.IsOpen == true)
            TogglePopup();
      }
   }

   private void PART_ApplyButton_Click(object sender, RoutedEventArgs e)
   {
      if (PART_SubstituteList.SelectedItems.Count > 0)
      {
         var text = "VT ";

         // The sort uses zero-padded numbers so they order numerically, but the text keeps them
         // unpadded: selected numbers "12" and "3" sort as "00003", "00012" and give "VT 3+12".
         text += string.Join("+", PART_SubstituteList.SelectedItems.OfType<SubstituteItem>().OrderBy(x => x.DayRowItem.Parent.Child.Number.PadLeft(5, '0')).Select(x => x.DayRowItem.Parent.Child.Number));

         PART_HoursReasonBox?.SetCurrentValue(TextBox.TextProperty, text);
      }

      e.Handled = true;
   }

   private void PART_ApproveButton_Click(object sender, RoutedEventArgs e)
   {
      if (PART_Popup?.IsOpen == true)
      {
         TogglePopup();
      }
   }

   private void PART_ApproveSelectedButton_Click(object sender, RoutedEventArgs e)
   {
      if (PART_SubstituteList.SelectedItems.Count > 0)
      {
         foreach (var item in PART_SubstituteList.SelectedItems.OfType<SubstituteItem>())
         {
            // Approval is left to each item; the text box is not changed here.
            item.ApproveIfRequired();
         }
      }

      e.Handled = true;
   }

   private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
   {
      if (PART_Popup?.IsOpen == true)
      {
         TogglePopup();
      }
   }

   private void PART_Popup_Opened(object sender, EventArgs e)
   {
      PART_Search.Focus();
      // Selecting all lets the next keystrokes replace the previous search.
      PART_Search.SelectAll();
   }

   private void PART_Popup_PreviewKeyDown(object sender, KeyEventArgs e)
   {
      if (e.Key == Key.Escape)
      {
         if (PART_Popup?.IsOpen == true)
            TogglePopup();
      }
   }

   private void PART_Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
   {
      // The source's exact type is compared, so derived types such as CheckBox are blocked too;
      // any other click source is marked handled.
      var allowedTypes = new[]
      {
         typeof(TextBox), typeof(ComboBox), typeof(ListBox), typeof(Button), typeof(ToggleButton)
      };
      var sourceType = e.Source.GetType();
      if (!allowedTypes.Contains(sourceType))
      {
         e.Handled = true;
      }
   }

   private void PART_PopupGrid_MouseUp(object sender, MouseButtonEventArgs e)
   {
      // Marks the mouse-up handled while the popup is open so it does not bubble further up the
      // tree.
      if (PART_Popup?.IsOpen == true)
         e.Handled = true;
   }

   private void PART_PopupToggle_Click(object sender, RoutedEventArgs e)
   {
      SynchronizePopupOpenStateWithPopupToggle();
   }

   private void PART_Search_TextChanged(object sender, TextChangedEventArgs e)
   {
      if (!string.IsNullOrWhiteSpace(PART_Search.Text))
      {
         var searchText = PART_Search.Text.ToLower().Trim();
         // The lambda captures the lowered, trimmed text, so matching ignores case;
         // whitespace-only input clears the filter.
         PART_SubstituteList.Items.Filter = item => ((SubstituteItem)item).DisplayName.ToLower().Contains(searchText);
      }
      else
      {
         PART_SubstituteList.Items.Filter = null;
      }
   }

   private void SubstituteAssistantControl_Unloaded(object sender, RoutedEventArgs e)
   {
      // Removes the F3–F5 bindings and the Cell reference.
      InputBindings.Clear();
      Unloaded -= SubstituteAssistantControl_Unloaded;
      Cell = null;
   }
   #endregion

   #region Functions

   private void Approve()
   {
      if (PART_ApproveButton?.Command?.CanExecute(null) == true)
      {
         PART_ApproveButton.Command.Execute(null);

         // Close popup if open
         if (PART_Popup?.IsOpen == true)
         {
            TogglePopup();
         }
      }
      // Runs whether or not the command could execute; the popup is closed first so CancelEdit's
      // open-popup check passes.
      CancelEdit();
   }

   private void ApproveAllSelected()
   {
      if (DataContext is DayRowItem dayRowItem)
      {
         dayRowItem.ApproveAllSelectedCommand.Execute();
         CancelEdit();
      }
   }

   private void ApproveAllSelectedAllZones()
   {
      if (DataContext is DayRowItem dayRowItem)
      {
         // Unlike ApproveAllSelected, this leaves the cell in edit mode.
         dayRowItem.ApproveAllSelectedAllZonesCommand.Execute();
      }
   }

   private void CancelEdit()
   {
      if (Cell is not null)
      {
         if (PART_Popup?.IsOpen != true)
         {
            // DataGridOwner is non-public, so it is read by reflection; the edit is only cancelled
            // while the popup is closed.
            if (typeof(DataGridCell).GetProperty("DataGridOwner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Cell, null) is DataGrid grid)
               grid.CancelEdit();
         }
      }
   }

   public override void OnApplyTemplate()
   {
      base.OnApplyTemplate();

      PART_HoursReasonBox = Template.FindName("PART_HoursReasonBox", this) as TextBox;
      PART_PopupToggle = Template.FindName("PART_PopupToggle", this) as ToggleButton;
      PART_Popup = Template.FindName("PART_Popup", this) as Popup;
      // Parts fetched with "as" are null-checked before use; the directly cast ones are treated as
      // required, since the subscriptions below dereference them.
      PART_PopupGrid = (Grid)Template.FindName("PART_PopupGrid", this);
      PART_Search = (TextBox)Template.FindName("PART_Search", this);
      PART_ApplyButton = (Button)Template.FindName("PART_ApplyButton", this);
      PART_ApproveSelectedButton = (Button)Template.FindName("PART_ApproveSelectedButton", this);
      PART_SubstituteList = (ListBox)Template.FindName("PART_SubstituteList", this);
      PART_ApproveButton = (Button)Template.FindName("PART_ApproveButton", this);
      PART_CloseButton = Template.FindName("PART_CloseButton", this) as Button;

      TogglePopupCommand = new DelegateCommand(TogglePopup);
      ApproveCommand = new DelegateCommand(Approve);
      ApproveAllSelectedCommand = new DelegateCommand(ApproveAllSelected);
      ApproveAllSelectedAllZonesCommand = new DelegateCommand(ApproveAllSelectedAllZones);

      // IsFiltered has to be set before the template is applied for it to affect the bindings and
      // the item source.
      if (!IsFiltered)
      {
         InputBindings.Add(new KeyBinding(TogglePopupCommand, Key.F3, ModifierKeys.None));
         InputBindings.Add(new KeyBinding(ApproveCommand, Key.F4, ModifierKeys.None));
         InputBindings.Add(new KeyBinding(ApproveAllSelectedCommand, Key.F5, ModifierKeys.None));
      }

      var dayRowItem = DataContext as DayRowItem;
      if (IsFiltered)
      {
         // Only when DataContext is a DayRowItem with a non-null filtered list does the list
         // switch to it and the Apply button get hidden.
         if (dayRowItem?.FilteredSubstituteItems != null)
         {
            PART_SubstituteList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FilteredSubstituteItems") { Source = DataContext });
            PART_ApplyButton.Visibility = Visibility.Collapsed;
         }
      }

      PART_HoursReasonBox?.Focus();

      // Caret at the end so typing appends to the existing reason.
      if (PART_HoursReasonBox?.Text != null)
         PART_HoursReasonBox.CaretIndex = PART_HoursReasonBox.Text.Length;

      PART_ApplyButton.Click += PART_ApplyButton_Click;
      PART_ApproveSelectedButton.Click += PART_ApproveSelectedButton_Click;

      if (PART_Popup != null)
      {
         PART_Popup.Opened += PART_Popup_Opened;
         PART_Popup.IsKeyboardFocusWithinChanged += SubstituteAssistantControl_IsKeyboardFocusWithinChanged;
         PART_Popup.PreviewMouseDown += PART_Popup_PreviewMouseDown;
         PART_Popup.PreviewKeyDown += PART_Popup_PreviewKeyDown;
      }

      if (PART_PopupToggle != null)
         PART_PopupToggle.Click += PART_PopupToggle_Click;

      PART_Search.TextChanged += PART_Search_TextChanged;

      if (PART_CloseButton != null)
         PART_CloseButton.Click += PART_CloseButton_Click;

      PART_PopupGrid.MouseUp += PART_PopupGrid_MouseUp;

      PART_ApproveButton.Click += PART_ApproveButton_Click;

      Unloaded += SubstituteAssistantControl_Unloaded;
   }

   private void SynchronizePopupOpenStateWithPopupToggle()
   {
      // A null (indeterminate) toggle state closes the popup.
      PART_Popup.SetCurrentValue(Popup.IsOpenProperty, PART_PopupToggle.IsChecked.GetValueOrDefault());
   }

   private void TogglePopup()
   {
      // True becomes false and false becomes true; null compares unequal to false, so it also
      // becomes false, closing the popup.
      PART_PopupToggle.SetCurrentValue(ToggleButton.IsCheckedProperty, PART_PopupToggle.IsChecked == false);
      SynchronizePopupOpenStateWithPopupToggle();
   }
   #endregion
}
