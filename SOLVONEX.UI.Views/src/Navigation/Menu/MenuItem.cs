/*
 * One navigation menu entry holding a label, a target view name and an icon path. Its select
 * command runs only while HasUserAccess is true and moves the parent menu's selection to this
 * item. Because the item implements IChangeMenuViewEvent, the parent publishes the item itself as
 * the view-change payload.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Navigation.Menu
{
    public class MenuItem : BindableBase, IChangeMenuViewEvent
    {
        private bool _isSelected;

        public MenuItem(MenuViewVM parent, string displayName, string associatedView, bool hasUserAccess, string icon)
        {
            Parent = parent;
            DisplayName = displayName;
            AssociatedView = associatedView;
            HasUserAccess = hasUserAccess;
            // An icon name of clock gives ../Resources/Icons/clock.png.
            IconSource = "../Resources/Icons/" + icon + ".png";
            Initialize();
        }

        public string AssociatedView { get; private set; }

        public string DisplayName { get; private set; }

        public bool HasUserAccess { get; set; }

        public string IconSource { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged(); }
        }

        public MenuViewVM Parent { get; set; }

        public ICommand SelectItemCommand { get; private set; }

        private void Initialize()
        {
            SelectItemCommand = new DelegateCommand(SelectItem, () => HasUserAccess);
        }

        /// <summary>
        /// The previous item's flag is cleared first so that only one item shows as selected.
        /// Setting Parent.SelectedItem makes the parent publish the view change before this item's
        /// own IsSelected is set.
        /// </summary>
        private void SelectItem()
        {
            if (Parent.SelectedItem != this && Parent.SelectedItem != null)
            {
                Parent.SelectedItem.IsSelected = false;
            }
            Parent.SelectedItem = this;
            IsSelected = true;
        }
    }
}
