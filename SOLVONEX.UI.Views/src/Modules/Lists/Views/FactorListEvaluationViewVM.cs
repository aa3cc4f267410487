/*
 * Builds the selected month's list of employee items for a factor evaluation and prints the marked
 * items to a PDF. Selection, month and division-manager changes, and setting PrintEmptyEmployees,
 * all call LoadData. LoadData fetches the month's working employees, filters them and adds them to
 * FactorListEmployees sorted by name. The details of each item are then loaded one after another
 * through callbacks tagged with a batch Guid, so a newer reload stops an older chain. Search text
 * only filters the collection's default view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.FactorListEvaluation.Items;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    public class FactorListEvaluationViewVM : ListViewTypeVMBase
    {
        #region Private Fields

        private bool _printEmptyEmployees;
        private string _searchText;

        #endregion Private Fields

        #region Public Constructors

        public FactorListEvaluationViewVM(ListsViewVM parent) : base(parent)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public IList<IWorkingEmployee> WorkingEmployees { get; private set; }
        public IConfigService ConfigService { get; set; }
        public DelegateCommand PrintCommand { get; private set; }
        /// <summary>
        /// Identifies the latest reload; LoadEmployeeData compares against it, so a detail-loading
        /// chain from an earlier reload stops at its next step.
        /// </summary>
        public Guid CurrentBatch { get; private set; }

        public IDataService DataService
        {
            get { return Parent.DataService; }
        }

        public ObservableCollection<EmployeeItem> FactorListEmployees { get; set; }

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

        /// <summary>
        /// Setting this replaces the default view's filter at once without reloading the
        /// collection.
        /// </summary>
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
            FactorListEmployees = new ObservableCollection<EmployeeItem>();
            ConfigService = ServiceLocator.Current.GetInstance<IConfigService>();
            PrintCommand = new DelegateCommand(Print);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Renders only the items marked for printing, for the selected year and month, then opens
        /// the file at the returned path; nothing happens when none are marked.
        /// </summary>
        private void Print()
        {
            var selectedEmployees = FactorListEmployees.Where(x => x.IsSelectedForPrinting).ToList();
            if (!selectedEmployees.Any()) return;
            try
            {
                var pdfRenderer = new PdfRenderer();
                var filePath = pdfRenderer.Render(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, selectedEmployees);
                Explorer.OpenFile(filePath);
            }
            catch (Exception ex)
            {
                // A failure in rendering or opening is logged instead of being rethrown to the
                // command caller.
                Parent.Logger.LogError(ex, "[FactorListEvaluationViewVM] could not print");
            }
        }

        private void LoadAssignableEmployees(Action completedAction)
        {
            // Without a year or month the callback still runs with an empty list, so
            // ReloadEmployees is reached either way.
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

        /// <summary>
        /// Loads item details one at a time. It takes the first remaining item, removes it from the
        /// working list and passes a callback that recurses. For items A, B and C, A loads, its
        /// callback loads B, then C. On the empty list FirstOrDefault yields null and the
        /// null-conditional call ends the chain.
        /// </summary>
        private void LoadEmployeeData(Guid batchId, IList<EmployeeItem> toBeLoaded)
        {
            // The chain also stops once a newer batch exists, another list type is selected or the
            // parent is inactive.
            if (batchId != CurrentBatch || Parent.SelectedListTypeItem?.ViewModel != this || !Parent.IsActive)
                return;
            var employeeItem = toBeLoaded.FirstOrDefault();
            toBeLoaded.Remove(employeeItem);
            employeeItem?.LoadData(() => LoadEmployeeData(batchId, toBeLoaded));
        }

        private void OnPrintEmptyEmployeesChanged()
        {
            LoadData();
        }

        protected virtual void OnSearchTextChanged()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                CollectionViewSource.GetDefaultView(FactorListEmployees).Filter = null;
                return;
            }

            // Lowercased and trimmed once, so " Ann " becomes "ann" and matches any name
            // containing it, such as "Joanna".
            var searchText = SearchText.ToLower().Trim();
            CollectionViewSource.GetDefaultView(FactorListEmployees).Filter =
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
            var employeeItems = new List<EmployeeItem>();
            // IDs missing from the E_Employees dictionary are skipped, so the indexer below never
            // sees them.
            foreach (var employeeID in employees.Where(x => DataService.DataRepository.E_Employees.ContainsKey(x)))
            {
                E_Employees employee = DataService.DataRepository.E_Employees[employeeID];
                if (!employee.IsEmployeeValidInMonth(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month))
                    continue;
                employeeItems.Add(new EmployeeItem(this, employee));
            }

            FactorListEmployees.AddNewRange(employeeItems.OrderBy(x => x.EmployeeName));
            // A fresh batch is set before the chain starts, and the chain walks a ToList copy, so
            // removing items leaves the bound collection intact.
            CurrentBatch = Guid.NewGuid();
            LoadEmployeeData(CurrentBatch, FactorListEmployees.ToList());
        }

        #endregion Private Methods
    }
}
