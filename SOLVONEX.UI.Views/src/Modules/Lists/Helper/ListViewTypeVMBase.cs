/*
 * Base view model for one list type in the lists view. It passes through the shared user, access
 * and selector state from the parent ListsViewVM. While selected, it subscribes to the parent's
 * month, year and division-manager change events and routes them to virtual hooks that derived
 * types override. Deselecting removes these subscriptions again.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.UI.Views.Common.Views;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Lists.Helper
{
    public abstract class ListViewTypeVMBase : BindableBase
    {
        protected ListViewTypeVMBase(ListsViewVM parent)
        {
            Parent = parent;
            // Initialize runs inside this base constructor, so only Parent is set when it is
            // called; the body of a derived constructor has not run yet.
            OnInitialize();
        }

        private bool _isSelected;

        public U_Users CurrentUser => Parent.CurrentUser;

        public DevisionManagerSelectorVM DevisionManagerSelectorVM => Parent.DevisionManagerSelectorVM;

        public bool HasUserWriteAccess => Parent.HasUserWriteAccess;

        public bool IsAdmin => Parent.IsAdmin;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnIsSelectedChanged();
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public MonthSelectorVM MonthSelectorVM => Parent.MonthSelectorVM;

        public ListsViewVM Parent { get; }

        private void DevisionManagerSelectorVM_SelectedDevisionManagerChanged(DevisionManagerItem selectedDevisionManager)
            => OnSelectedDevisionManagerChanged();

        private void MonthSelectorVM_MonthChanged(MonthItem newMonth) => OnSelectedMonthChanged();

        private void OnInitialize() => Initialize();

        /// <summary>
        /// Handlers are attached only while selected, so a list type that is not selected does not
        /// react to selector changes. Detaching uses the same method groups, so the handlers come
        /// off again.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            if (IsSelected)
            {
                MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
                MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;
                DevisionManagerSelectorVM.SelectedDevisionManagerChanged += DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
            }
            else
            {
                MonthSelectorVM.MonthChanged -= MonthSelectorVM_MonthChanged;
                MonthSelectorVM.YearChanged -= MonthSelectorVM_YearChanged;
                DevisionManagerSelectorVM.SelectedDevisionManagerChanged -= DevisionManagerSelectorVM_SelectedDevisionManagerChanged;
            }
        }

        private void MonthSelectorVM_YearChanged(short newyear) => OnSelectedYearChanged();

        protected abstract void Initialize();

        public abstract void OnSelected();

        /// <summary>
        /// Empty defaults; a derived type overrides the hooks it needs.
        /// </summary>
        protected virtual void OnSelectedDevisionManagerChanged() { }

        protected virtual void OnSelectedMonthChanged() { }

        protected virtual void OnSelectedYearChanged() { }
    }
}
