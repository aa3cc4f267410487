/*
 * Tree node for one company under a federal-state node; the state node's own parent, a selector
 * view model, decides how the node behaves. Under a CompanySelectorVM the company registers its ID
 * in SortedCompanies and, when selected, becomes the selector's SelectedCompany and expands its
 * state node. Under an ObjectSelectorVM it holds its assigned objects as child items, shows their
 * count in its name and filters them through ApplySearch.
 */
namespace SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using System.Collections.ObjectModel;


public class CompanyItem : CompanyItemViewModel<FederalStateItem, C_Companies>
{
    public CompanyItem(FederalStateItem parent, C_Companies child) : base(CompanyItemTypes.Company, parent, child)
    {
        Initialize();
    }

    public string Created => TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);
    
    public override string DisplayName
    {
        get
        {
            // The count appears only in the object selector, the only case in which Initialize
            // fills Objects.
            if (Parent.Parent is ObjectSelectorVM)
            {
                return $"{Child.CompanyNumber} - {Child.CompanyName} ({Objects.Count})";
            }
            else
            {
                return $"{Child.CompanyNumber} - {Child.CompanyName}";
            }
        }
    }

    public bool IsFiltered { get; set; }

    public ObservableCollection<ObjectItem> Objects { get; private set; }

    /// <summary>
    /// Empty or whitespace text removes the filter, collapses this node and clears every child's
    /// flag; otherwise the default collection view runs the predicate on each object, which also
    /// collapses it and records the match in IsFiltered.
    /// </summary>
    public void ApplySearch(string searchText)
    {
        if (string.IsNullOrWhiteSpace(searchText))
        {
            System.Windows.Data.CollectionViewSource.GetDefaultView(Objects).Filter = null;

            IsExpanded = false;
            foreach (var item in Objects)
            {
                item.IsFiltered = false;
            }
        }
        else
        {
            System.Windows.Data.CollectionViewSource.GetDefaultView(Objects).Filter = item =>
            {
                var self = item as ObjectItem;

                // The name is lowercased and trimmed, but searchText is compared as passed.
                bool isMatch = self.DisplayName.ToLower().Trim().Contains(searchText);

                self.IsExpanded = false;
                self.IsFiltered = isMatch;
                return isMatch;
            };
        }
    }

    private void Initialize()
    {
        Objects = [];

        if (Parent.Parent is CompanySelectorVM csvm)
        {
            csvm.SortedCompanies.Add(Child.C_CompanyID);
        }

        if (Parent.Parent is ObjectSelectorVM osvm)
        {
            // Only objects of this company are added, ordered by CostUnit then Name.
            foreach (var obj in osvm.AssignedObjects.Values.Where(x => x.C_CompanyID == Child.C_CompanyID).OrderBy(x => x.CostUnit).ThenBy(x => x.Name).ToList())
            {
                Objects.Add(new ObjectItem(this, obj));
            }
        }

        IsInitialized = true;
    }

    protected override void OnIsSelectedChanged()
    {
        if (Parent.Parent is CompanySelectorVM csvm && IsSelected)
        {
            csvm.SelectedCompany = this;

            IsFiltered = true;

            if (!Parent.IsExpanded)
            {
                Parent.IsExpanded = true;
            }

            if (!Parent.IsExpanded)
            {
                Parent.IsExpanded = true;
            }
        }
    }
}
