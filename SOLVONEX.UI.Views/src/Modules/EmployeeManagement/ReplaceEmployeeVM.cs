/*
 * Drives a dialog that merges the parent view's selected employee into another active employee. It
 * builds the candidate list once from the parent's Employees, filters it by search text, and
 * enables Apply only while a candidate is selected. After confirmation, Replace deactivates the
 * source, gives the target any user relations it lacks, moves the source's zone schedules to the
 * target and saves in two chained steps. The parent's list and repository cache drop the source
 * only when the final save succeeds. Apply and Abort both close the dialog by publishing a
 * CloseUserDialogEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Dialogs.Events;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement;

public class ReplaceEmployeeVM : BindableBase
{
	private string _searchText;
	private DuplicateItem _selectedDuplicateItem;

	/// <summary>
	/// Parent must already have a SelectedEmployee, because Initialize reads its ID to leave the
	/// employee out of the candidates.
	/// </summary>
	public ReplaceEmployeeVM(EmployeeManagementViewVM parent)
	{
		Parent = parent;
		Initialize();
	}

	public DelegateCommand AbortDuplicateCommand { get; set; }
	public DelegateCommand ApplyDuplicateCommand { get; set; }
	public ObservableCollection<DuplicateItem> DuplicateItems { get; set; }
	public EmployeeManagementViewVM Parent { get; set; }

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

	public DuplicateItem SelectedDuplicateItem
	{
		get => _selectedDuplicateItem;
		set
		{
			_selectedDuplicateItem = value;
			// Only re-evaluates Apply; the item itself is used only when Apply runs.
			OnSelecteDuplicateItemChanged();
			RaisePropertyChanged(nameof(SelectedDuplicateItem));
		}
	}

	void AbortDuplicate()
	{
		CloseDialog();
	}

	void CloseDialog()
	{
		ServiceLocator.Current.GetInstance<IEventAggregator>()
		              .GetEvent<PubSubEvent<ICloseUserDialogEvent>>()
		              .Publish(new CloseUserDialogEvent { DialogResult = true });
	}

	void ApplyDuplicate()
	{
		// The dialog closes before the confirmation box, so answering No ends the operation with
		// no data changed; the box defaults to No.
		CloseDialog();

		if (MessageBox.Show("Wollen Sie den Arbeitnehmer wirklich ersetzen? Der doppelte Eintrag wird gelöscht.",
		                    "Wirklich ersetzen?",
		                    MessageBoxButton.YesNo,
		                    MessageBoxImage.Warning,
		                    MessageBoxResult.No) ==
		    MessageBoxResult.Yes)
		{
			// Captured before the asynchronous work so the callback removes the same entity from
			// the cache; it still reads Parent.SelectedEmployee when removing the item from the
			// list.
			var sourceEntry = Parent.SelectedEmployee.Child;

			Replace(Parent.DataService, Parent.StatusService.CurrentUser.U_UserID, sourceEntry, SelectedDuplicateItem,
			        saveSuccess =>
			        {
				        if (saveSuccess)
				        {
					        Parent.DataService.DataRepository.E_Employees.Remove(sourceEntry.E_EmployeeID);
					        Parent.Employees.Remove(Parent.SelectedEmployee);
				        }
				        else
					        MessageBox.Show("Bestätigen fehlgeschlagen.");
			        });
		}
	}

	/// <summary>
	/// The data steps of the merge: deactivates the source, copies its user links to the target,
	/// repoints its zone schedules and saves. completedAction gets the result of the last save.
	/// </summary>
	public static void Replace(IDataService dataService, int userID, E_Employees sourceEntry, DuplicateItem target, Action<bool> completedAction)
	{
		// These edits are only in memory; the repository save that ends the chain persists them.
		sourceEntry.IsActive = false;
		sourceEntry.IsApproved = false;
		sourceEntry.H_LastUpdate = DateTime.Now;
		sourceEntry.H_LastUpdateTokenID = userID;

		// IDs are copied into locals so the query and callback lambdas compare plain values.
		var sourceEmployeeID = sourceEntry.E_EmployeeID;
		var targetEmployeeID = target.Employee.E_EmployeeID;

		dataService.ExecuteAsyncOperation(
		                                         ds =>
		                                         {
			                                         var sourceZoneSchedules = ds.Context.S_ZoneSchedules.Where(x => x.E_EmployeeID == sourceEmployeeID).ToList();
			                                         // One query fetches the relations of both employees,
			                                         // and the callback splits them by employee ID.
			                                         var rels = ds.Context.U_EmployeeRelations.Where(x => x.E_EmployeeID == sourceEmployeeID || x.E_EmployeeID == targetEmployeeID).ToList();

			                                         return Tuple.Create(sourceZoneSchedules, rels);
		                                         },
		                                         result =>
		                                         {
			                                         // Source relations are left in place; they are only
			                                         // used to find the users the target is missing.
			                                         var sourceRelations = result.Result.Item2.Where(x => x.E_EmployeeID == sourceEmployeeID).ToList();
			                                         var targetRelations = result.Result.Item2.Where(x => x.E_EmployeeID == targetEmployeeID).ToList();

			                                         foreach (var sourceRelation in sourceRelations)
			                                         {
				                                         // Adds a relation only for users the target lacks.
				                                         // If the source is linked to users 5 and 7 and the
				                                         // target to user 7, only a new target relation for
				                                         // user 5 is added, with relation type 1.
				                                         var existingTargetRelation = targetRelations.FirstOrDefault(x => x.U_UserID == sourceRelation.U_UserID);
				                                         if (existingTargetRelation == null)
				                                         {
					                                         dataService.Context.U_EmployeeRelations.Add(
					                                                                                            new U_EmployeeRelations
					                                                                                            {
						                                                                                            E_EmployeeID = targetEmployeeID,
						                                                                                            U_UserID = sourceRelation.U_UserID,
						                                                                                            H_Created = DateTime.Now,
						                                                                                            H_CreatedTokenID = userID,
						                                                                                            TY_U_EmployeeRelationTypeID = 1
					                                                                                            });
				                                         }
			                                         }

			                                         // Each zone schedule of the source is repointed to
			                                         // the target rather than copied.
			                                         foreach (var emp in result.Result.Item1)
			                                         {
				                                         emp.E_EmployeeID = targetEmployeeID;
			                                         }

			                                         // Two saves run in sequence: first through the data
			                                         // service, for relations and schedules, then through
			                                         // the repository. The second runs inside the first's
			                                         // callback without reading saveSchedules, so
			                                         // completedAction receives only the repository
			                                         // save's result.
			                                         dataService.SaveChanges(
			                                                                        saveSchedules =>
			                                                                        {
				                                                                        dataService.DataRepository.SaveChanges(
				                                                                                                                      completedAction,
				                                                                                                                      "Arbeitnehmer ersetzen durch " + target.DisplayName + "...",
				                                                                                                                      "SOLVONEX.UI.Views.Modules.EmployeeManagement.ReplaceEmployeeVM.ApplyDuplicate(Employee)");
			                                                                        },
			                                                                        "Speichern der Änderungen an den Stundenlisten.",
			                                                                        "SOLVONEX.UI.Views.Modules.EmployeeManagement.ReplaceEmployeeVM.ApplyDuplicate(Schedules)");
		                                         },
		                                         true,
		                                         "Lade bestehende Stundenlisten des zu ersetzenen Arbeitnehmers.",
		                                         "SOLVONEX.UI.Views.Modules.EmployeeManagement.ReplaceEmployeeVM.ApplyDuplicate(Processing)");
	}

	void Initialize()
	{
		DuplicateItems = [];

		// Candidates are the parent's active employees other than the one being replaced, ordered
		// by display name, each wrapped once when the dialog opens.
		foreach (var employee in Parent.Employees
		                               .Where(x => x.Child.IsActive &&
		                                           x.Child.E_EmployeeID != Parent.SelectedEmployee.Child.E_EmployeeID)
		                               .OrderBy(x => x.DisplayName))
			DuplicateItems.Add(new DuplicateItem(employee));

		ApplyDuplicateCommand = new DelegateCommand(ApplyDuplicate, () => SelectedDuplicateItem != null);
		AbortDuplicateCommand = new DelegateCommand(AbortDuplicate);
	}

	protected virtual void OnSearchTextChanged()
	{
		// Null is treated as empty, and empty text removes the filter. Otherwise both sides are
		// lower-cased and trimmed before the substring test.
		var searchText = (SearchText ?? "").ToLower().Trim();

		CollectionViewSource.GetDefaultView(DuplicateItems).Filter = searchText == string.Empty ?
			null :
			item => ((DuplicateItem)item).DisplayName.ToLower().Trim().Contains(searchText);
	}

	protected virtual void OnSelecteDuplicateItemChanged()
	{
		ApplyDuplicateCommand.RaiseCanExecuteChanged();
	}
}

/// <summary>
/// Holds the employee entity and a copy of its display name taken at construction, so later renames
/// of the EmployeeItem are not reflected here.
/// </summary>
public class DuplicateItem : BindableBase
{
	public DuplicateItem(EmployeeItem employee)
	{
		Employee = employee.Child;
		DisplayName = employee.DisplayName;
	}

	public string DisplayName { get; set; }
	public E_Employees Employee { get; set; }
}
