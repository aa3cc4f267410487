/*
 * Builds a tree node for one federal state that lists the companies assigned to it and filters
 * them by search text. Initialize turns Child.ShortName into a FederalStates value and fills
 * Companies from Parent.AssignedCompanies, keeping those with this state's ID, ordered by company
 * number, then name. ApplySearch sets a filter on the default collection view of Companies, then
 * hands the same text to every company's own ApplySearch.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Common.Views
{
    public class FederalStateItem : CompanyItemViewModel<IFederalStateParent, TY_COM_FederalStates>
    {
        public FederalStateItem(IFederalStateParent parent, TY_COM_FederalStates child)
            : base(CompanyItemTypes.FederalState, parent, child)
        {
            Initialize();
        }
        public ObservableCollection<CompanyItem> Companies { get; private set; }

        public override string DisplayName
        {
            // The count comes from the source collection, which a view filter does not change, so
            // it counts all companies, even those hidden by a search.
            get { return string.Format("{0} ({1})", Child.ShortName, Companies.Count); }
        }

        public FederalStates FederalState { get; set; }

        public string IconSource
        {
            get { return string.Format("../../Resources/FederalStates/{0}.png", Child.ShortName); }
        }

        public void ApplySearch(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Empty or whitespace text removes the filter and collapses this node, and that
                // unchanged text still goes on to each company below.
                CollectionViewSource.GetDefaultView(Companies).Filter = null;
                IsExpanded = false;
            }
            else
            {
                // Lowercased and trimmed once, so each comparison in the filter and each company's
                // ApplySearch gets the normalized text.
                searchText = searchText.ToLower().Trim();

                CollectionViewSource.GetDefaultView(Companies).Filter = item =>
                
                    {
                        var company = item as CompanyItem;
                        var containsCompanyName = company.DisplayName.ToLower().Trim().Contains(searchText);
                        var containsObject = company.Objects.Any(x => x.DisplayName.ToLower().Contains(searchText));
                        // The filter also sets IsExpanded as a side effect, so a company opens
                        // only when one of its objects matches; a match on the company name alone
                        // leaves it collapsed.
                        company.IsExpanded = containsObject;
                        return containsCompanyName || containsObject;
                    };
            }

            foreach (var company in Companies)
            {
                company.ApplySearch(searchText);
            }
        }
        private void Initialize()
        {
            Companies = new ObservableCollection<CompanyItem>();
            // Enum.Parse throws if ShortName is not a member name of FederalStates.
            FederalState = (FederalStates)System.Enum.Parse(typeof(FederalStates), Child.ShortName);
            // ToList snapshots the ordered query before any CompanyItem is created.
            foreach (var company in Parent.AssignedCompanies.Values.Where(x => x.TY_COM_FederalStateID == Child.TY_COM_FederalStateID).OrderBy(x => x.CompanyNumber).ThenBy(x => x.CompanyName).ToList())
            {
                Companies.Add(new CompanyItem(this, company));
            }
        }
    }
}
