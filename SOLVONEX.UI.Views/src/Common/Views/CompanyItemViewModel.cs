/*
 * Abstract base for company-tree nodes that keeps expand and select state for binding. Each setter
 * stores the value, runs its overridable hook, then raises PropertyChanged, so a derived node
 * reacts before bound views see the change; the hook runs even when the value is unchanged.
 */
namespace SOLVONEX.UI.Views.Common.Views;

using Prism.Mvvm;

public abstract class CompanyItemViewModel<TParent, TChild> : ChildViewModel<TParent, TChild>, ICompanyItem where TChild : class
{
    private bool _isExpanded;
    private bool _isSelected;

    public abstract string DisplayName { get; }

    public CompanyItemViewModel(CompanyItemTypes itemType, TParent parent, TChild child) : base(parent, child)
    {
        ItemType = itemType;
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            OnIsExpandedChanged();
            RaisePropertyChanged(nameof(IsExpanded));
        }
    }

    public bool IsInitialized { get; protected set; } = false;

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

    public CompanyItemTypes ItemType { get; private set; }

    /// <summary>
    /// Lets callers re-read a DisplayName that depends on data which has changed.
    /// </summary>
    public virtual void Refresh()
    {
        RaisePropertyChanged(nameof(DisplayName));
    }

    protected virtual void OnIsExpandedChanged()
    {
    }

    protected virtual void OnIsSelectedChanged()
    {
    }
}
