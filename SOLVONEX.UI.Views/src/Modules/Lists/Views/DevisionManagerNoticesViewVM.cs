/*
 * Lists the division-manager notes stored on zone schedules for the chosen month, division manager
 * and filtered sites, and lets the user search, mark them for the next month or delete them.
 * Selecting the view or changing the year, month or division manager reloads the list.
 * ReloadObjects queries the schedules through the data service and fills UnchekedNoticesItems,
 * which the search filter and all three commands work on. Every change is written back to the
 * tracked schedule entities and saved in one SaveChanges call.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.DevisionManagerNotices.Items;
using Prism.Commands;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	public class DevisionManagerNoticesViewVM : ListViewTypeVMBase
	{
		#region Private Fields

		/// <summary>
		/// Backing field for SearchText; null or whitespace means no filter.
		/// </summary>
		string _searchText;

		#endregion Private Fields

		#region Public Constructors

		public DevisionManagerNoticesViewVM(ListsViewVM parent) : base(parent)
		{
		}

		#endregion Public Constructors

		#region Public Properties

		public DelegateCommand<string> ApplyAllCommand { get; private set; }
		SOLVONEX.SharedLibrary.Services.IDataService DataService => Parent.DataService;
		public DelegateCommand DeleteAllCommand { get; private set; }
		public DelegateCommand DeleteSelectedCommand { get; private set; }

		/// <summary>
		/// The setter applies the filter before raising the change, so the view is already filtered
		/// when bindings refresh.
		/// </summary>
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

		/// <summary>
		/// Bound list of notes; the search filter is set on its default collection view, not on the
		/// collection itself.
		/// </summary>
		public ObservableCollection<UncheckedNoticeItem> UnchekedNoticesItems { get; private set; }

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Sets the flag on both the schedule entity and the item so the row shows the new value
		/// without a reload, stamps the change with time and user, then saves once for all items.
		/// </summary>
		public void ApplyNextMonth(UncheckedNoticeItem[] uncheckedNoticeItems, bool notesDevisionManagerApplyNextMonth)
		{
			foreach (var item in uncheckedNoticeItems.ToArray())
			{
				item.S_ZoneSchedules.NotesDevisionManagerApplyNextMonth = notesDevisionManagerApplyNextMonth;
				item.NotesApplyNextMonth = notesDevisionManagerApplyNextMonth;
				item.S_ZoneSchedules.H_LastUpdate = DateTime.Now;
				item.S_ZoneSchedules.H_LastUpdateTokenID = Parent.StatusService.CurrentUser.U_UserID;
			}
			DataService.SaveChanges(null, "Alle Änderungen speichern...");
		}

		/// <summary>
		/// The list is copied first because DeleteAll passes UnchekedNoticesItems itself, and
		/// removing from it while enumerating it would throw. Each note is cleared on the entity,
		/// stamped, detached from this view model and removed from the list, then everything is
		/// saved once.
		/// </summary>
		public void DeleteItems(IEnumerable<UncheckedNoticeItem> itemsToBeApplied)
		{
			foreach (var item in itemsToBeApplied.ToArray())
			{
				item.S_ZoneSchedules.NotesDevisionManager = null;
				item.S_ZoneSchedules.H_LastUpdate = DateTime.Now;
				item.S_ZoneSchedules.H_LastUpdateTokenID = Parent.CurrentUser.U_UserID;
				item.Parent = null;
				UnchekedNoticesItems.Remove(item);
			}
			DataService.SaveChanges(null, "Alle Änderungen speichern...");
		}

		/// <summary>
		/// LoadData only reloads while this view is the selected one.
		/// </summary>
		public override void OnSelected()
		{
			LoadData();
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// The collection is created before the commands because their CanExecute checks read it.
		/// </summary>
		protected override void Initialize()
		{
			UnchekedNoticesItems = [];

			DeleteSelectedCommand = new(DeleteSelected, CanDeleteSelected);
			DeleteAllCommand = new(DeleteAll, CanDeleteAll);
			ApplyAllCommand = new(ApplyAll, CanApplyAll);
		}

		/// <summary>
		/// Whitespace-only input clears the filter. Otherwise a row matches when the lowercased
		/// site name or notice contains the trimmed, lowercased text, or the cost unit's string
		/// form contains it.
		/// </summary>
		protected virtual void OnSearchTextChanged()
		{
			if (string.IsNullOrWhiteSpace(SearchText))
			{
				CollectionViewSource.GetDefaultView(UnchekedNoticesItems).Filter = null;
				return;
			}
			var searchText = SearchText.ToLower().Trim();
			CollectionViewSource.GetDefaultView(UnchekedNoticesItems).Filter = item =>
			{
				UncheckedNoticeItem noticeItem = (UncheckedNoticeItem)item;
				return
				noticeItem.C_Object.Name.ToLower().Contains(searchText) ||
				noticeItem.C_Object.CostUnit.ToString().Contains(searchText) ||
				noticeItem.Notice.ToLower().Contains(searchText);
			};
		}

		/// <summary>
		/// The month, year and division manager handlers all reload with the new selection.
		/// </summary>
		protected override void OnSelectedDevisionManagerChanged()
		{
			ReloadObjects();
		}

		protected override void OnSelectedMonthChanged()
		{
			ReloadObjects();
		}

		protected override void OnSelectedYearChanged()
		{
			ReloadObjects();
		}

		#endregion Protected Methods

		#region Private Methods

		private void ApplyAll(string commandParameter)
		{
			// The command parameter must parse as a boolean, such as "True" or "False"; any other
			// text makes bool.Parse throw. False asks whether to not carry the notes over and
			// clears the flag.
			bool apply = bool.Parse(commandParameter);
			if (MessageBox.Show($"Möchten Sie wirklich alle {UnchekedNoticesItems.Count} " +
				$"Notizen im Folgemonat {(apply ? "" : "NICHT ")}übernehmen?", "Alle Notizen übernehmen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
			{
				ApplyNextMonth(UnchekedNoticesItems.ToArray(), apply);
			}
		}

		/// <summary>
		/// Applying and deleting all are enabled only for users with write access and only when the
		/// list has entries.
		/// </summary>
		private bool CanApplyAll(string commandParameter)
		{
			return HasUserWriteAccess && UnchekedNoticesItems.Any();
		}

		private bool CanDeleteAll()
		{
			return HasUserWriteAccess && UnchekedNoticesItems.Any();
		}

		/// <summary>
		/// Enabled only when at least one row is marked.
		/// </summary>
		private bool CanDeleteSelected()
		{
			return HasUserWriteAccess && UnchekedNoticesItems.Any(x => x.IsSelected);
		}

		private void DeleteAll()
		{
			if (MessageBox.Show($"Möchten Sie wirklich alle {UnchekedNoticesItems.Count} " +
				$"Notizen löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Alle Notizen löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
			{
				DeleteItems(UnchekedNoticesItems);
			}
		}

		private void DeleteSelected()
		{
			// Marked rows are collected first so the dialog shows their count and the same set is
			// deleted.
			var selectedNoticeItems = UnchekedNoticesItems.Where(x => x.IsSelected).ToList();
			if (MessageBox.Show($"Möchten Sie wirklich alle {selectedNoticeItems.Count} " +
				$"ausgewählten Notizen löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!", "Markierte Notizen löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
			{
				DeleteItems(selectedNoticeItems);
			}
		}

		private void LoadData()
		{
			if (IsSelected)
			{
				ReloadObjects();
			}
		}

		private void ReloadObjects()
		{
			// Nothing loads until this view is selected and both a month and a division manager
			// are chosen.
			if (IsSelected && MonthSelectorVM.IsMonthSelected && DevisionManagerSelectorVM.IsDevisionManagerSelected)
			{
				// First day of the selected month; only its year and month are used to match month
				// schedules.
				var beginTime = new DateTime(MonthSelectorVM.SelectedYear, MonthSelectorVM.SelectedMonth.Month, 1);
				var objects = Parent.GetFilteredObjects();
				var repository = DataService.DataRepository;
				// The first delegate builds the items and the second swaps them into the bound
				// list.
				Parent.DataService.ExecuteAsyncOperation(dataService =>
				{
					// The zone schedules of the month on the filtered sites, with their zone and site.
					List<S_ZoneSchedules> schedules;
					// The lock keeps this query from running on the shared context while other
					// code holds the same lock.
					lock (dataService.Context)
						schedules = dataService.Context.S_ZoneSchedules.Include(x => x.C_WorkZone).ThenInclude(x => x.C_Object)
							.Where(x => x.NotesDevisionManager != null && x.S_MonthSchedule.Year == beginTime.Year && x.S_MonthSchedule.Month == beginTime.Month && objects.Contains(x.S_MonthSchedule.C_ObjectID))
							.ToList();
					// The query only excludes null notes, so empty or whitespace-only notes are
					// removed here in memory. Employee and update user are looked up in the
					// repository's dictionaries and stay default when not found.
					return
					schedules
					.Where(x => !string.IsNullOrWhiteSpace(x.NotesDevisionManager))
					.Select(x => new UncheckedNoticeItem(this)
					{
						Employee = repository.E_Employees.TryGetValue(x.E_EmployeeID ?? default, out var employee) ? employee : default,
						UpdateUser = x.H_LastUpdateTokenID is int user && repository.U_Users.TryGetValue(user, out var updateUser) ? updateUser : default,
						S_ZoneSchedules = x,
						NotesApplyNextMonth = x.NotesDevisionManagerApplyNextMonth,
						C_WorkZones = x.C_WorkZone,
						C_Object = x.C_WorkZone.C_Object,
						CurrentMonth = beginTime
					})
					.ToList();
				}, result =>
				{
					UnchekedNoticesItems.Clear();
					if (result.Result.Any())
					{
						// Zone numbers are left-padded to five digits so they sort numerically as
						// text: "7" becomes "00007" and sorts before "00012", whereas unpadded
						// "12" would come before "7".
						foreach (var item in result.Result.OrderBy(x => x.C_Object.CostUnit).ThenBy(x => x.C_Object.Name).ThenBy(x => x.C_WorkZones.Number.PadLeft(5, '0')).ToList())
						{
							UnchekedNoticesItems.Add(item);
						}
					}
					// The commands' enabled state depends on the list contents, so it is refreshed
					// after every reload.
					ApplyAllCommand.RaiseCanExecuteChanged();
					DeleteAllCommand.RaiseCanExecuteChanged();
					DeleteSelectedCommand.RaiseCanExecuteChanged();
				}, true, "Laden der Notizen");
			}
		}

		#endregion Private Methods
	}
}
