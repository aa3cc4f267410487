/*
 * Implements the list page that checks maximum work times. The view only loads its XAML, and its
 * view model fills an employee collection for the selected month. A reload gets the employees
 * working in that month, passes them through the shared selector's filter and keeps those valid in
 * the month. It adds them sorted by name, then loads each one's data in a serial callback chain. A
 * batch Guid makes older chains stop once a newer reload starts. Reloads are triggered by
 * selection, month, year or selector changes and by the PrintEmptyEmployees toggle, and search
 * text filters the rows by name.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.CheckMaxWorkTimes.Items;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    [RegisterDependency(null, DependencyReuse.Singleton, ViewName = nameof(CheckMaxWorkTimesView))]
    public partial class CheckMaxWorkTimesView : UserControl
    {
        public CheckMaxWorkTimesView()
        {
            InitializeComponent();
        }
    }

    public class CheckMaxWorkTimesViewVM : ListViewTypeVMBase
    {
        private bool _printEmptyEmployees;
        private string _searchText;

        public CheckMaxWorkTimesViewVM(ListsViewVM parent) : base(parent)
        {
        }

        public IList<IWorkingEmployee> WorkingEmployees { get; private set; }

        public IConfigService ConfigService { get; set; }

        /// <summary>
        /// Identifies the newest reload; a chain started under any other id stops at its next step.
        /// </summary>
        public Guid CurrentBatch { get; private set; }
        public IDataService DataService => Parent.DataService;

        public ObservableCollection<EmployeeItem> CheckMaxWorkTimeEmployees { get; set; }

        /// <summary>
        /// Setting this always triggers a reload through LoadData.
        /// </summary>
        public bool PrintEmptyEmployees
        {
            get => _printEmptyEmployees;
            set
            {
                _printEmptyEmployees = value;
                OnPrintEmptyEmployeesChanged();
                RaisePropertyChanged();
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnSearchTextChanged();
                RaisePropertyChanged();
            }
        }

        protected override void Initialize()
        {
            // Creates an empty ObservableCollection, which is bound once and filled later by
            // ReloadEmployees.
            CheckMaxWorkTimeEmployees = [];
            ConfigService = ServiceLocator.Current.GetInstance<IConfigService>();
        }

        private void LoadAssignableEmployees(Action completedAction)
        {
            // Year 0 or no month means nothing is selected. The list is then emptied and the
            // callback still runs, so ReloadEmployees loops over nothing and never reads
            // SelectedMonth.
            if (MonthSelectorVM.SelectedYear != 0 && MonthSelectorVM.SelectedMonth != null)
            {
                DataService.SchedulingRepository.GetWorkingEmployeesInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, result =>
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

        private void LoadData()
        {
            // Only the page that is currently selected loads, so month or selector changes made
            // while another page is shown do nothing here.
            if (IsSelected)
            {
                LoadAssignableEmployees(ReloadEmployees);
            }
        }

        private void LoadEmployeeData(Guid batchId, IList<EmployeeItem> toBeLoaded)
        {
            if (batchId != CurrentBatch) return;
            // Stops the chain when the user has moved to another page or the parent is inactive.
            // The remaining employees stay unloaded until the next reload.
            if (Parent.SelectedListTypeItem?.ViewModel != this || Parent.IsActive == false) return;

            // On an empty list this gives null; removing null does nothing and the ?. call below
            // ends the chain.
            EmployeeItem employee = toBeLoaded.FirstOrDefault();
            toBeLoaded.Remove(employee);

            // The next employee starts only in the current one's completion callback. For example,
            // with three employees there are three nested loads, and the fourth call finds the
            // list empty.
            employee?.LoadData(() =>
            {
                LoadEmployeeData(batchId, toBeLoaded);
            });
        }

        private void OnPrintEmptyEmployeesChanged()
        {
            LoadData();
        }

        protected virtual void OnSearchTextChanged()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(CheckMaxWorkTimeEmployees).Filter = null;
            }
            else
            {
                // The search text is lowercased and trimmed once, outside the predicate; names are
                // only lowercased.
                string searchText = SearchText.ToLower().Trim();
                CollectionViewSource.GetDefaultView(CheckMaxWorkTimeEmployees).Filter = (item) =>
                {
                    EmployeeItem oper = (EmployeeItem)item;

                    return oper.EmployeeName.ToLower().Contains(searchText);
                };
            }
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

        protected override void OnSelectedYearChanged()
        {
            LoadData();
        }

        private void ReloadEmployees()
        {
            var employeeFilter = DevisionManagerSelectorVM.GetFilteredEmployees(WorkingEmployees);

            var localEmployees = new List<EmployeeItem>();
            // IDs missing from the repository's employee dictionary are skipped rather than
            // throwing on lookup.
            foreach (var employeeID in employeeFilter.Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                var employee = DataService.DataRepository.E_Employees[employeeID];

                if (employee.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                {
                    localEmployees.Add(new EmployeeItem(this, employee));
                }
            }

            // The new items are added in EmployeeName order.
            CheckMaxWorkTimeEmployees.AddNewRange(localEmployees.OrderBy(x => x.EmployeeName));

            // The new id is set before the chain starts, so any chain still running from an
            // earlier reload stops at its next step.
            CurrentBatch = Guid.NewGuid();

            // ToList passes a separate copy, so the chain can remove items from it without
            // removing rows from the displayed collection.
            LoadEmployeeData(CurrentBatch, CheckMaxWorkTimeEmployees.ToList());
        }
    }
}
