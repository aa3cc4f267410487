/*
 * Represents one federal state as a top-level tree node whose children are company nodes. The
 * companies come from the parent view model's companies-by-state lookup. Until first expansion the
 * node shows a placeholder company; then the collection is replaced with companies sorted by
 * number and then name. ApplySearch filters the companies and passes the same result to each
 * company.
 */
using SOLVONEX.Modules.DataModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    public class FederalStateItem
        : CompanyItemViewModel<
            CompanyManagementViewVM,
            TY_COM_FederalStates
        >
    {
        private ObservableCollection<CompanyItem> _companies = [];

        public FederalStateItem(CompanyManagementViewVM parent, TY_COM_FederalStates child)
            : base(CompanyItemTypes.FederalState, parent, child)
        {
            InitTree();
        }

        public int CompanyCount { get; set; }

        public ObservableCollection<CompanyItem> Companies
        {
            get => _companies;
            private set => SetProperty(ref _companies, value);
        }

        public override string DisplayName => $"{Child.ShortName} ({CompanyCount})";

        public string IconSource => "../../Resources/FederalStates/" + Child.ShortName + ".png";

        private void InitTree()
        {
            RefreshCompanyCount();
            if (CompanyCount > 0)
                Companies.Add(new CompanyItem(this, new C_Companies { ClientNumber = 0, CompanyName = "Wird geladen..." }));
        }

        public void RefreshCompanyCount()
        {
            // A state that is missing from the lookup counts as zero companies.
            CompanyCount = Parent.CompaniesByFederalState.TryGetValue(
                Child.TY_COM_FederalStateID, out List<C_Companies>? companies) ? companies.Count : 0;
            RaisePropertyChanged(nameof(DisplayName));
        }

        public void ApplySearch(SearchResult searchResult)
        {
            if (searchResult.NoSearchText)
            {
                CollectionViewSource.GetDefaultView(Companies).Filter = null;
                IsExpanded = false;
            }
            else
            {
                CollectionViewSource.GetDefaultView(Companies).Filter = (item) =>
                {
                    CompanyItem companyItem = (CompanyItem)item;
                    // The filter also expands each matching company and collapses each other one.
                    // Expanding a company for the first time loads its object nodes.
                    companyItem.IsExpanded = searchResult.MatchingCompanies.Contains(companyItem.Child.C_CompanyID);
                    return companyItem.IsExpanded;
                };
            }
            // Each company then applies the same result to its own object nodes.
            foreach (CompanyItem company in Companies)
                company.ApplySearch(searchResult);
        }

        protected override void InitializeExpanded()
        {
            ObservableCollection<CompanyItem> companies = [];
            if (Parent.CompaniesByFederalState.TryGetValue(
                Child.TY_COM_FederalStateID, out List<C_Companies>? allCompanies))
            {
                foreach (C_Companies company in allCompanies.OrderBy(x => x.CompanyNumber).ThenBy(x => x.CompanyName))
                    companies.Add(new(this, company));
            }
            // Any change to the collection raises DisplayName again.
            companies.CollectionChanged += (_, _) => { Refresh(); };
            Companies = companies;
        }

        protected override void InitializeSelected()
        {
            // Nothing to do here
        }
    }
}
