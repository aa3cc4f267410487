/*
 * Base for the company-management tree nodes that defers setup until it is needed. The first
 * expansion calls InitializeExpanded, and the first selection calls InitializeSelected. Each runs
 * at most once, because its flag is set before the call and never cleared.
 */
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Common;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    public abstract class CompanyItemViewModel<TParent, TEntity>(CompanyItemTypes itemType, TParent parent, TEntity child)
        : ChildViewModel<TParent, TEntity>(parent, child), ICompanyItem
        where TParent : BindableBase where TEntity : class
    {
        private bool _isExpanded;

        private bool _isSelected;

        public abstract string DisplayName { get; }

        public bool IsExpanded
        {
            get => _isExpanded;
            // Prism's SetProperty runs the callback only when the value actually changes, so
            // setting the same value twice does nothing.
            set => this.SetProperty(ref _isExpanded, value, OnIsExpandedChanged);
        }

        public bool IsExpandedInitialized { get; private set; }

        public bool IsSelectedInitialized { get; private set; }
        public bool IsSelected
        {
            get => _isSelected;
            set => this.SetProperty(ref _isSelected, value, OnIsSelectedChanged);
        }

        public CompanyItemTypes ItemType { get; private set; } = itemType;

        /// <summary>
        /// Child collections call this when they change, so item counts shown in DisplayName stay
        /// current.
        /// </summary>
        public virtual void Refresh()
        {
            RaisePropertyChanged(nameof(DisplayName));
        }

        protected virtual void OnIsExpandedChanged()
        {
            if (!IsExpandedInitialized && IsExpanded)
            {
                IsExpandedInitialized = true;
                InitializeExpanded();
            }
        }

        protected virtual void OnIsSelectedChanged()
        {
            if (!IsSelectedInitialized && IsSelected)
            {
                IsSelectedInitialized = true;
                InitializeSelected();
            }
        }

        protected abstract void InitializeSelected();

        protected abstract void InitializeExpanded();
    }
}
