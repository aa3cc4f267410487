/*
 * Lists day schedules that are waiting for approval in the selected month, and lets the user
 * approve either all of them or only the marked ones. ReloadItems asks the scheduling repository
 * for the entries and receives them in a callback. It keeps only the schedules whose work zone,
 * cost object and company all resolve in the data repository and whose object passes the parent's
 * filter. It then refills the bound collection in sorted order. Approving sets a token on each
 * affected item and saves, and the items leave the list only if the save reports success. The
 * search text filters the default collection view, not the collection itself.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Lists.Views.UnapprovedItems;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	public class UnapprovedItemsViewVM : Helper.ListViewTypeVMBase
	{
		private string _searchText;

		public UnapprovedItemsViewVM(ListsViewVM parent) : base(parent)
		{
		}

		public DelegateCommand ApproveAllCommand { get; private set; }
		
		public DelegateCommand ApproveSelectedCommand { get; private set; }

		public IDataService DataService
		{
			get
			{
				return Parent.DataService;
			}
		}

		/// <summary>
		/// ToDictionary builds a separate dictionary once in Initialize, so later changes to the
		/// repository's deviation types are not reflected here.
		/// </summary>
		public Dictionary<short, TY_S_HoursRealDeviations> DeviationTypes { get; private set; }

		public string SearchText
		{
			get => _searchText;
			set
			{
				_searchText = value;

				// The view filter is replaced before PropertyChanged is raised, so listeners
				// already see the filtered view.
				OnSearchTextChanged();

				RaisePropertyChanged();
			}
		}

		public ObservableCollection<UnapprovedItem> UnapprovedItems { get; private set; }

		private void ApproveAll()
		{
			// Only an OK answer continues; OK is also the default button.
			if (MessageBox.Show(
				$"Möchten Sie wirklich alle {UnapprovedItems.Count} Änderungen freigeben?", 
				"Alle Änderungen freigeben",
				MessageBoxButton.OKCancel,
				MessageBoxImage.Warning,
				MessageBoxResult.OK) == MessageBoxResult.OK)
			{
				foreach (var x in UnapprovedItems)
				{
					x.SetApprovalToken();
				}

				// The list is cleared only when the save succeeds; if it fails, every item stays
				// listed.
				DataService.SaveChanges(result =>
				{
					if (result == true)
					{
						UnapprovedItems.Clear();
					}
				}, 
				"Alle Änderungen freigeben...", 
				"SOLVONEX.UI.Views.Modules.Lists.Views.UnapprovedItemsViewVM.ApproveAll()");
			}
		}

		private void ApproveSelected()
		{
			// ToArray takes a snapshot of the marked items before their tokens are set.
			var selectedItems = UnapprovedItems.Where(_ => _.IsSelected == true).ToArray();

			foreach (var x in selectedItems)
			{
				x.SetApprovalToken();
			}

			DataService.SaveChanges(result =>
			{
				if (result == true)
				{
					// The selection is read again when the save completes, rather than reusing
					// selectedItems.
					foreach(var x in UnapprovedItems.Where(_ => _.IsSelected == true).ToArray())
					{
						UnapprovedItems.Remove(x);
					}
				}
			},
				"Markierte Änderungen freigeben...", 
				"SOLVONEX.UI.Views.Modules.Lists.Views.UnapprovedItemsViewVM.ApproveSelected()");
		}

		/// <summary>
		/// Both commands also require write access. In this code their availability is re-evaluated
		/// only after ReloadItems has refilled the list.
		/// </summary>
		private bool CanApproveAll()
		{
			return
				UnapprovedItems.Any() == true &&
				Parent.HasUserWriteAccess == true;
		}

		private bool CanApproveSelected()
		{
			return
				UnapprovedItems.Any(_ => _.IsSelected == true) == true &&
				Parent.HasUserWriteAccess == true;
		}

		protected override void Initialize()
		{
			UnapprovedItems = new ObservableCollection<UnapprovedItem>();

			DeviationTypes = Parent.DataService.DataRepository.TY_S_HoursRealDeviations.ToDictionary(_=>_.Key, _=>_.Value);

			ApproveSelectedCommand = new DelegateCommand(ApproveSelected, CanApproveSelected);
			ApproveAllCommand = new DelegateCommand(ApproveAll, CanApproveAll);
		}

		private void LoadData()
		{
			// Reloads only while this list is selected. The month and division-manager handlers
			// call ReloadItems directly, without this check.
			if (IsSelected == true)
			{
				ReloadItems();
			}
		}

		protected virtual void OnSearchTextChanged()
		{
			if (string.IsNullOrWhiteSpace(SearchText) == true)
			{
				CollectionViewSource.GetDefaultView(UnapprovedItems).Filter = null;
			}
			else
			{
				// The search text is lowercased and trimmed once, so "  Mül " becomes "mül". It
				// then matches as a substring of the lowercased Employee, Customer or Object.
				var searchText = SearchText.ToLower().Trim();

				CollectionViewSource.GetDefaultView(UnapprovedItems).Filter =
					delegate (Object item)
					{
						var castItem = (UnapprovedItem) item;

						return
							castItem.Employee.ToLower().Contains(searchText) ||
							castItem.Customer.ToLower().Contains(searchText) ||
							castItem.Object.ToLower().Contains(searchText);
					};

			}
		}

		public override void OnSelected()
		{
			LoadData();
		}

		protected override void OnSelectedDevisionManagerChanged()
		{
			ReloadItems();
		}

		protected override void OnSelectedMonthChanged()
		{
			ReloadItems();
		}

		private void ReloadItems()
		{
			// Without a selected month nothing is requested, and the items already listed stay
			// unchanged.
			if (MonthSelectorVM.IsMonthSelected == true)
			{
				Parent.DataService.SchedulingRepository.GetUnapprovedItems(Parent.CurrentUser.U_UserID, Parent.IsAdmin, MonthSelectorVM.SelectedMonth.Month, MonthSelectorVM.SelectedYear,
						(IUnapprovedItemsResult dbResult) =>
						{
							var items = new List<UnapprovedItem>();
							var filteredObjectIDs = Parent.GetFilteredObjects();

							foreach(var x in dbResult.S_DaySchedules)
							{
								// Each schedule is resolved through the chain work zone, then
								// object, then company. A missing link, or an object outside the
								// parent's filter, silently drops the schedule.
								var key = x.S_ZoneSchedule.C_WorkZoneID;

								if(DataService.DataRepository.C_WorkZones.ContainsKey(key))
								{
									var workZone = DataService.DataRepository.C_WorkZones[key];

									var key2 = workZone.C_ObjectID;

									if(filteredObjectIDs.Contains(key2) == true)
									{
										if (DataService.DataRepository.C_Objects.ContainsKey(key2) == true)
										{
											var costObject = DataService.DataRepository.C_Objects[key2];

											var key3 = costObject.C_CompanyID;

											if (DataService.DataRepository.C_Companies.ContainsKey(key3) == true)
											{
												var company = DataService.DataRepository.C_Companies[key3];

												// Company number 12 with name "Nord" gives the
												// Customer text "12 - Nord"; Object is built the
												// same way from the cost unit and name.
												items.Add(new UnapprovedItem(this, x)
												{
													Customer = company.CompanyNumber.ToString() + " - " + company.CompanyName,
													Object = costObject.CostUnit.ToString() + " - " + costObject.Name,
													C_ObjectID = costObject.C_ObjectID,
													WorkZone = workZone.Number,
													C_WorkZoneID = workZone.C_WorkZoneID,
												});
											}
										}
									}
								}
							}

							// Items are collected in a local list first, then the bound collection
							// is cleared and refilled ordered by Customer, Object, WorkZone and
							// day.
							UnapprovedItems.Clear();

							foreach (var x in items.OrderBy(_=>_.Customer).ThenBy(_ => _.Object).ThenBy(_ => _.WorkZone).ThenBy(_ => _.DaySchedule.Day).ToList())
							{
								UnapprovedItems.Add(x);
							}

							// Command availability is refreshed because the item count has
							// changed.
							ApproveAllCommand.RaiseCanExecuteChanged();
							ApproveSelectedCommand.RaiseCanExecuteChanged();
						});
			}
		}
	}
}
