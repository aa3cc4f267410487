/*
 * Fills FlatChargeEmployees for the selected month from the repository's flat-charge query and
 * filters the shown list by search text. Selection, month and division-manager changes, and
 * setting PrintEmptyEmployees, each call LoadData, which acts only while the view is selected.
 * LoadData fetches the working employees and then rebuilds the collection from scratch in
 * ReloadEmployees. An employee is kept only if its tax type's TaxType is "N" and it is valid in
 * the selected month. Items keep the order that the division-manager filter returns, and no
 * per-item details are loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.FlatChargeEvaluation.Items;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    public class FlatChargeEvaluationViewVM : ListViewTypeVMBase
    {
        #region Private Fields

        private bool _printEmptyEmployees;
        private string _searchText;

        #endregion Private Fields

        #region Public Constructors

        public FlatChargeEvaluationViewVM(ListsViewVM parent) : base(parent)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public IList<IWorkingEmployee> WorkingEmployees { get; private set; }
        public IConfigService ConfigService { get; set; }

        public IDataService DataService
        {
            get { return Parent.DataService; }
        }

        public ObservableCollection<EmployeeItem> FlatChargeEmployees { get; set; }

        /// <summary>
        /// Setting this reloads the list through LoadData before the change notification is raised.
        /// </summary>
        public bool PrintEmptyEmployees
        {
            get
            {
                return _printEmptyEmployees;
            }
            set
            {
                _printEmptyEmployees = value;
                OnPrintEmptyEmployeesChanged();
                RaisePropertyChanged("PrintEmptyEmployees");
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnSearchTextChanged();
                RaisePropertyChanged("SearchText");
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void Initialize()
        {
            FlatChargeEmployees = new ObservableCollection<EmployeeItem>();
            ConfigService = ServiceLocator.Current.GetInstance<IConfigService>();
        }

        #endregion Protected Methods

        #region Private Methods

        private void LoadAssignableEmployees(System.Action completedAction)
        {
            // Without a year or month the callback still runs with an empty list, so
            // ReloadEmployees is reached either way.
            if (MonthSelectorVM.SelectedYear != 0 && MonthSelectorVM.SelectedMonth != null)
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonthWithFlatCharge(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, result =>
                {
                    WorkingEmployees = result;
                    completedAction?.Invoke();
                });
            }
            else
            {
                WorkingEmployees = [];
                completedAction?.Invoke();
            }
        }

        /// <summary>
        /// Ignored while the view is not selected, so changes made elsewhere take effect only on
        /// the next OnSelected.
        /// </summary>
        private void LoadData()
        {
            if (!IsSelected)
                return;
            LoadAssignableEmployees(ReloadEmployees);
        }

        private void OnPrintEmptyEmployeesChanged()
        {
            LoadData();
        }

        protected virtual void OnSearchTextChanged()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(FlatChargeEmployees).Filter = null;
                return;
            }

            // Lowercased and trimmed once, so " Ann " becomes "ann" and matches any name
            // containing it, such as "Joanna"; a blank text removes the filter.
            var searchText = SearchText.ToLower().Trim();
            CollectionViewSource.GetDefaultView(FlatChargeEmployees).Filter =
                item => ((EmployeeItem)item).EmployeeName.ToLower().Contains(searchText);
        }

        public override void OnSelected()
        {
            LoadData();
        }

        protected override void OnSelectedDevisionManagerChanged()
        {
            LoadData();
        }

        protected override void OnSelectedMonthChanged()
        {
            LoadData();
        }

        private void ReloadEmployees()
        {
            var employees = DevisionManagerSelectorVM.GetFilteredEmployees(WorkingEmployees);
            // Cleared first, so each reload replaces the list, and an empty month leaves it empty.
            FlatChargeEmployees.Clear();
            // IDs missing from the E_Employees dictionary are skipped, so the indexer below never
            // sees them.
            foreach (var employeeID in employees.Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                E_Employees employee = DataService.DataRepository.E_Employees[employeeID];
                // Employees without a tax type ID are dropped before the tax type lookup, which
                // needs a value.
                if (!employee.TY_S_EmployeeTaxTypeID.HasValue)
                    continue;
                var type = DataService.DataRepository.TY_S_EmployeeTaxTypes[employee.TY_S_EmployeeTaxTypeID.Value];
                // Only tax type "N" passes, and the employee must also be valid in the selected
                // year and month.
                if (type.TaxType != "N" || !employee.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                    continue;
                FlatChargeEmployees.Add(new EmployeeItem(this, employee));
            }
        }
        #endregion Private Methods
    }
}
