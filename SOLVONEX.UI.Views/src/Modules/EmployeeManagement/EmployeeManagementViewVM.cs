/*
 * Backs the employee management screen. Once the data service has initialised and the scheduling
 * lookups have arrived, it wraps every repository employee in an EmployeeItem, filters the list by
 * search text, and creates, soft-deletes, saves, undoes or hands off employees for replacement
 * through commands. Each write goes through DataRepository.SaveChanges with a callback, and the
 * Employees list and the repository's E_Employees dictionary change only when that callback
 * reports success. Selecting an employee preselects its object in ObjectSelectorVM and subscribes
 * to that selector, so picking another object writes its ID into the employee. Commands depend on
 * the selection, pending changes and HasUserWriteAccess, so RefreshCommands must run whenever any
 * of these changes.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Dialogs.Events;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;

using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;

#endregion

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement;

[RegisterDependency]
public class EmployeeManagementViewVM : NavigationAwareViewModel
{
	private string _searchText;
	private EmployeeItem _selectedEmployee;

	/// <summary>
	/// Last name given to each employee created by AddEmployee.
	/// </summary>
	public const string NEW_EMPLOYEE_NAME = "<neuer Arbeitnehmer>";
	/// <summary>
	/// Starts empty so bindings have a collection before loading; LoadEmployeeData later replaces
	/// the whole collection through the private setter, which raises the change notification.
	/// </summary>
	private ObservableCollection<EmployeeItem> _employees = [];

	public EmployeeManagementViewVM(
		IDataService dataService, ILogger logger,
		IEventAggregator aggregator, INavigationStatusService statusService)
		: base(logger, aggregator)
	{
		StatusService = statusService;

		DataService = dataService;
		Initialize();
	}

	public DelegateCommand AddEmployeeCommand { get; set; }
	public IDataService DataService { get; set; }
	public DelegateCommand DeleteEmployeeCommand { get; set; }

	public ObservableCollection<EmployeeItem> Employees
	{
		get => _employees;
		private set => SetProperty(ref _employees, value);
	}

	public ObservableCollection<TY_S_EmployeeTaxTypes> EmployeeTaxTypes { get; set; }

	/// <summary>
	/// Copied once from StatusService in Initialize and never updated afterwards; it raises no
	/// change notification, so it reaches the UI only through the commands' CanExecute checks.
	/// </summary>
	public bool HasUserWriteAccess { get; private set; }

	public ObjectSelectorVM ObjectSelectorVM { get; set; }

	public DelegateCommand ReplaceEmployeeCommand { get; set; }
	public DelegateCommand SaveEmployeeCommand { get; set; }

	public string SearchText
	{
		get => _searchText;
		set
		{
			_searchText = value;
			OnSearchTextChanged();
			RaisePropertyChanged(nameof(SearchText));
		}
	}

	public EmployeeItem SelectedEmployee
	{
		get => _selectedEmployee;
		set
		{
			// Unsubscribes before the selector is changed below, so any ObjectChanged raised while
			// the employee's own object is preselected does not write back into an employee.
			// OnSelectedEmployeeChanged subscribes again only for a non-null selection.
			// ObjectSelectorVM is dereferenced here, so the setter must not run before
			// LoadEmployeeData has created it.
			ObjectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;

			if (_selectedEmployee != null)
				_selectedEmployee.IsSelected = false;

			_selectedEmployee = value;

			if (_selectedEmployee != null)
				_selectedEmployee.IsSelected = true;

			// Finds the object by walking every federal state, then its companies, then their
			// objects. If the employee has an object ID but no match exists, the selector keeps
			// its previous selection; only an employee without an object, or no selection at all,
			// clears it.
			if (_selectedEmployee != null && _selectedEmployee.C_ObjectID.HasValue)
			{
				var cObject = ObjectSelectorVM.FederalStates
				                              .SelectMany(x => x.Companies)
				                              .SelectMany(x => x.Objects)
				                              .FirstOrDefault(x => x.Child.C_ObjectID == _selectedEmployee.C_ObjectID.Value);

				if (cObject != null)
					cObject.IsSelected = true;
			}
			else
				ObjectSelectorVM.SelectedObject = null;

			// Refreshes command state first, because the Delete, Save, Undo, Replace and
			// month-info commands all test SelectedEmployee.
			RefreshCommands();
			OnSelectedEmployeeChanged();

			RaisePropertyChanged(nameof(SelectedEmployee));
		}
	}

	public DelegateCommand ShowEmployeeMonthInfoCommand { get; set; }
	public INavigationStatusService StatusService { get; set; }
	public DelegateCommand UndoEmployeeCommand { get; set; }
	public ObservableCollection<TY_COM_WorkUnits> WorkUnits { get; set; }

	/// <summary>
	/// Inserts a new active, approved employee stamped with the current user and time, then saves
	/// asynchronously. The list and the cache are updated only inside the success callback, so a
	/// failed save leaves the entity in the context and out of the list.
	/// </summary>
	void AddEmployee()
	{
		E_Employees newEmployee = new()
		{
			H_Created = DateTime.Now,
			H_CreatedTokenID = StatusService.CurrentUser.U_UserID,
			LastName = NEW_EMPLOYEE_NAME,
			IsActive = true,
			IsApproved = true
		};

		DataService.DataRepository.Context.E_Employees.Add(newEmployee);

		DataService.DataRepository.SaveChanges(
		                                       result =>
		                                       {
			                                       if (result)
			                                       {
				                                       // The key is read after the save succeeded, when the
				                                       // entity carries its stored ID.
				                                       DataService.DataRepository.E_Employees.Add(newEmployee.E_EmployeeID, newEmployee);

				                                       EmployeeItem item = new(this, newEmployee);
				                                       Employees.Insert(0, item);

				                                       // Selecting the new item runs the full setter:
				                                       // command refresh, selector subscription and factor
				                                       // refresh.
				                                       SelectedEmployee = item;
			                                       }
			                                       else
				                                       MessageBox.Show("Anlegen fehlgeschlagen.");
		                                       },
		                                       "Anlegen des neuen Arbeitnehmers.",
		                                       "SOLVONEX.UI.Views.Modules.EmployeeManagement.EmployeeManagementViewVM.AddEmployee()");
	}

	/// <summary>
	/// A soft delete: the row is kept, marked inactive and stamped with the user and time, and it
	/// disappears only from the in-memory list and the cache.
	/// </summary>
	void DeleteEmployee()
	{
		if (SelectedEmployee == null)
			return;

		// Captured before the asynchronous save, so the callback removes the right key whatever
		// the selection is when it runs.
		var employeeID = SelectedEmployee.Child.E_EmployeeID;

		SelectedEmployee.Child.IsActive = false;
		SelectedEmployee.Child.H_LastUpdate = DateTime.Now;
		SelectedEmployee.Child.H_LastUpdateTokenID = StatusService.CurrentUser.U_UserID;

		DataService.DataRepository.SaveChanges(
		                                       result =>
		                                       {
			                                       if (result)
			                                       {
				                                       DataService.DataRepository.E_Employees.Remove(employeeID);

				                                       Employees.Remove(SelectedEmployee);
				                                       SelectedEmployee = null;
				                                       RefreshCommands();
			                                       }
			                                       else
				                                       MessageBox.Show("Löschen fehlgeschlagen.");
		                                       },
		                                       "Löschen des Arbeitnehmers.",
		                                       "SOLVONEX.UI.Views.Modules.EmployeeManagement.EmployeeManagementViewVM.DeleteEmployee()");
	}

	/// <summary>
	/// Deliberately empty: the data is loaded once, from the constructor, and navigating back does
	/// not reload it.
	/// </summary>
	public override void OnNavigatedTo(NavigationContext navigationContext)
	{ }

	/// <summary>
	/// Fills the lookup collections from the repository, builds the commands and then starts the
	/// asynchronous load. The commands exist before anything can set SelectedEmployee, whose setter
	/// calls RefreshCommands.
	/// </summary>
	void Initialize()
	{
		SettingsService = ServiceLocator.Current.GetInstance<ISettingsService>();

		Employees = [];

		EmployeeTaxTypes = [];

		foreach (var cpType in DataService.DataRepository.TY_S_EmployeeTaxTypes.Values)
			EmployeeTaxTypes.Add(cpType);

		WorkUnits = [];

		foreach (var sType in DataService.DataRepository.TY_COM_WorkUnits.Values)
			WorkUnits.Add(sType);

		FactorTypes = [];

		// Only active factor types are offered.
		foreach (var factorType in DataService.DataRepository.TY_E_FactorTypes.Values.Where(x => x.IsActive))
			FactorTypes.Add(new EmployeeFactorTypeItem(factorType));

		// Adds an ascending employee-number sort to the default view of the collection created
		// just above.
		CollectionViewSource.GetDefaultView(Employees).SortDescriptions
		                    .Add(new SortDescription("Child.EmployeeNumber", ListSortDirection.Ascending));

		AddEmployeeCommand = new DelegateCommand(AddEmployee, () => HasUserWriteAccess);
		DeleteEmployeeCommand = new DelegateCommand(DeleteEmployee, () => SelectedEmployee != null && HasUserWriteAccess);
		UndoEmployeeCommand = new DelegateCommand(
		                                          UndoEmployee,
		                                          () => SelectedEmployee != null && SelectedEmployee.HasChanges() && HasUserWriteAccess);

		SaveEmployeeCommand = new DelegateCommand(
		                                          SaveEmployee,
		                                          () => SelectedEmployee != null && SelectedEmployee.HasChanges() && HasUserWriteAccess);

		ShowEmployeeMonthInfoCommand = new DelegateCommand(ShowEmployeeMonthInfo, () => SelectedEmployee != null);

		ReplaceEmployeeCommand = new DelegateCommand(
		                                             ReplaceEmployee,
		                                             () => SelectedEmployee != null && HasUserWriteAccess);

		// Set after the commands are built; this still works because DelegateCommand evaluates its
		// predicates only when queried.
		HasUserWriteAccess = StatusService.HasUserWriteAccess;

		LoadEmployeeData();
	}

	public ISettingsService SettingsService { get; set; }

	/// <summary>
	/// Chains three asynchronous steps: wait for data service initialisation, fetch the scheduling
	/// lookups for the current user, then refresh the repository. Only after that does it build the
	/// employee list and restore a remembered selection.
	/// </summary>
	void LoadEmployeeData()
	{
		var user = StatusService.CurrentUser;

		DataService.ContinueInitialized(
		                                _ =>
		                                {
			                                DataService.SchedulingRepository.GetSchedulingLookups(
			                                                                                      user,
			                                                                                      result =>
			                                                                                      {
				                                                                                      LookupsResult = result;

				                                                                                      // Created before Employees is filled and before any
				                                                                                      // employee is selected, because the SelectedEmployee
				                                                                                      // setter reads FederalStates and ObjectChanged from
				                                                                                      // it.
				                                                                                      ObjectSelectorVM = new ObjectSelectorVM(DataService, StatusService, null);
				                                                                                      RaisePropertyChanged(nameof(ObjectSelectorVM));

				                                                                                      DataService.DataRepository.Refresh(
				                                                                                                                         () =>
				                                                                                                                         {
					                                                                                                                         ObservableCollection<EmployeeItem> _newList = [];

					                                                                                                                         foreach (var emp in DataService.DataRepository.E_Employees.Values)
						                                                                                                                         _newList.Add(new EmployeeItem(this, emp));

					                                                                                                                         // Builds the new collection off to the side and
					                                                                                                                         // assigns it once, so the view sees a single
					                                                                                                                         // replacement rather than one notification per
					                                                                                                                         // employee.
					                                                                                                                         Employees = _newList;

					                                                                                                                         // A one-shot hand-over: the remembered ID selects
					                                                                                                                         // the matching employee, or selects nothing if no
					                                                                                                                         // employee matches, and is then cleared so a later
					                                                                                                                         // load does not select it again.
					                                                                                                                         if (SettingsService.LastEmployeeID.HasValue)
					                                                                                                                         {
						                                                                                                                         SelectedEmployee = Employees.FirstOrDefault(x => x.Child.E_EmployeeID == SettingsService.LastEmployeeID);
						                                                                                                                         SettingsService.LastEmployeeID = null;
					                                                                                                                         }
				                                                                                                                         });
		                                                                                      });
		                                });
	}

	public ISchedulingLookupsDataResult LookupsResult { get; set; }
	public ObservableCollection<EmployeeFactorTypeItem> FactorTypes { get; private set; }

	/// <summary>
	/// Subscribed only while an employee is selected; it moves that employee to the chosen object,
	/// which counts as an unsaved change for the item.
	/// </summary>
	void ObjectSelectorVM_ObjectChanged(ObjectItem cObject, CompanyItem company, FederalStateItem federalState)
	{
		if (SelectedEmployee != null)
			SelectedEmployee.C_ObjectID = cObject.Child.C_ObjectID;
	}

	/// <summary>
	/// Whitespace-only text removes the filter. Otherwise the match is a case-insensitive substring
	/// test on the trimmed text, so "  ABC " matches a display name containing "xabcy".
	/// </summary>
	void OnSearchTextChanged()
	{
		if (string.IsNullOrWhiteSpace(SearchText))
			CollectionViewSource.GetDefaultView(Employees).Filter = null;
		else
			CollectionViewSource.GetDefaultView(Employees).Filter = item =>
			                                                        {
				                                                        // The selected employee always passes the filter, so
				                                                        // typing never hides the current selection.
				                                                        if (item == SelectedEmployee)
					                                                        return true;

				                                                        return ((EmployeeItem)item).DisplayName.ToLower().Contains(SearchText.ToLower().Trim());
			                                                        };
	}

	void OnSelectedEmployeeChanged()
	{
		if (SelectedEmployee != null)
		{
			// Removing first makes the subscription idempotent, so repeated selections never
			// attach the handler twice.
			ObjectSelectorVM.ObjectChanged -= ObjectSelectorVM_ObjectChanged;
			ObjectSelectorVM.ObjectChanged += ObjectSelectorVM_ObjectChanged;

			SelectedEmployee.RefreshFactors();
		}
	}

	/// <summary>
	/// Public so callers outside this class can re-evaluate every command after editing an item.
	/// </summary>
	public void RefreshCommands()
	{
		AddEmployeeCommand.RaiseCanExecuteChanged();
		SaveEmployeeCommand.RaiseCanExecuteChanged();
		UndoEmployeeCommand.RaiseCanExecuteChanged();
		DeleteEmployeeCommand.RaiseCanExecuteChanged();
		ShowEmployeeMonthInfoCommand.RaiseCanExecuteChanged();
		ReplaceEmployeeCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// The dialog model is built from this instance and reads SelectedEmployee in its constructor;
	/// the command's CanExecute guarantees a selection here.
	/// </summary>
	void ReplaceEmployee()
	{
		ServiceLocator.Current.GetInstance<IEventAggregator>()
		              .GetEvent<PubSubEvent<IShowUserDialogEvent>>()
		              .Publish(new ShowDuplicateEmployeeViewEvent(new ReplaceEmployeeVM(this)));
	}

	/// <summary>
	/// Persists only when AcceptChanges returns true. The view is refreshed on success so the sort
	/// and filter re-apply to changed names and numbers.
	/// </summary>
	void SaveEmployee()
	{
		if (SelectedEmployee.AcceptChanges())
			DataService.DataRepository.SaveChanges(
			                                       result =>
			                                       {
				                                       if (result)
					                                       CollectionViewSource.GetDefaultView(Employees).Refresh();
				                                       else
					                                       MessageBox.Show("Speichern fehlgeschlagen.");
			                                       },
			                                       "Speichern des Arbeitnehmers.",
			                                       "SOLVONEX.UI.Views.Modules.EmployeeManagement.EmployeeManagementViewVM.SaveEmployee()");

		// Runs at once, before the asynchronous save finishes, so the command state reflects the
		// accepted changes rather than the save result.
		RefreshCommands();
	}

	void ShowEmployeeMonthInfo()
	{
		var item = SelectedEmployee;
		if (item != null)
		{
			// Opens the month info for the current calendar month and year, cast to short as the
			// event expects.
			ServiceLocator.Current.GetInstance<IEventAggregator>()
			              .GetEvent<PubSubEvent<IShowUserDialogEvent>>()
			              .Publish(
			                       new ShowEmployeeMonthInfoEvent(
			                                                      (short)DateTime.Now.Month,
			                                                      (short)DateTime.Now.Year,
			                                                      item.Child.E_EmployeeID,
			                                                      item.DisplayName,
			                                                      item.Child.EmployeeNumber));
		}
	}

	void UndoEmployee()
	{
		// Refreshes commands afterwards so Save and Undo re-query HasChanges on the reverted item.
		SelectedEmployee.RejectChanges();
		RefreshCommands();
	}
}
