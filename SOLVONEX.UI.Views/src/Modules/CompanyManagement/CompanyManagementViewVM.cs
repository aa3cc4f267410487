/*
 * Backs an editable tree of federal states, companies, objects and work zones. Initialize creates
 * the commands and starts LoadData, which waits for the data service, refreshes the repository and
 * groups its cached companies, objects and work zones into lookup dictionaries before it builds
 * the FederalStateItem roots. Adds and deletes act on SelectedItem and write to the database
 * context. After a successful save they mirror the change into the repository caches, the lookups
 * and the tree items. Save and undo go to the selected item through IModifiableCompanyItem, and
 * the search text filters the root view and passes a SearchResult to each state.
 */
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

[RegisterDependency]
public class CompanyManagementViewVM : NavigationAwareViewModel
{
	/// <summary>
	/// Initialize runs inside the constructor, so both services must be assigned first. LoadData
	/// finishes later through callbacks, so FederalStates starts empty and the lookup dictionaries
	/// stay null until the async operation assigns them.
	/// </summary>
	public CompanyManagementViewVM(ILogger logger, IEventAggregator aggregator, IDataService dataService, INavigationStatusService statusService)
		: base(logger, aggregator)
	{
		DataService = dataService;
		StatusService = statusService;
		Initialize();
	}

	/// <summary>
	/// These three lookups are built in LoadData by grouping the repository caches by parent ID. A
	/// parent with no children has no key, which is why AddItem creates the list on first use and
	/// the search falls back to an empty collection.
	/// </summary>
	public Dictionary<int, List<C_WorkZones>> WorkZonesByObject { get; set; }
	public Dictionary<int, List<C_Objects>> ObjectsByCompany { get; set; }
	public Dictionary<short, List<C_Companies>> CompaniesByFederalState { get; set; }
	/// <summary>
	/// Active object/craft-type links grouped by C_ObjectID, limited to links whose object is also
	/// active. Assigned in the completion callback of LoadData.
	/// </summary>
	public Dictionary<int, List<C_Objects_CraftTypes>> ObjectCraftTypes { get; set; }
	/// <summary>
	/// Active craft types ordered by ShortName, assigned together with ObjectCraftTypes.
	/// </summary>
	public List<S_CraftTypes> CraftTypes { get; set; }

	/// <summary>
	/// The node type decides what is created: a federal state gets a company, a company gets an
	/// object plus four work zones, and an object gets one work zone. The entity is added to the
	/// context first, and caches and tree change only inside the save callback when the result is
	/// true. Only then is the new ID read and used as the cache key.
	/// </summary>
	private void AddItem()
	{
		// Guards direct calls, because CanAddItem already rejects a null selection for the
		// command.
		if (SelectedItem == null) return;
		switch (SelectedItem.ItemType)
		{
			case CompanyItemTypes.FederalState:
				{
					FederalStateItem federalState = (FederalStateItem)SelectedItem;
					// The new company gets a placeholder name, number 0, the current time and the
					// current user's ID, and belongs to the selected state.
					C_Companies newCompany = new()
					{
						CompanyName = "<Neuer Betrieb>",
						CompanyNumber = 0,
						H_Created = DateTime.Now,
						H_CreatedTokenID = StatusService.CurrentUser.U_UserID,
						IsActive = true,
						TY_COM_FederalStateID = federalState.Child.TY_COM_FederalStateID,
					};
					DataService.DataRepository.Context.C_Companies.Add(newCompany);

					DataService.DataRepository.SaveChanges((result =>
					{
						if (result)
						{

							// The first company in a state that had none creates that state's
							// list.
							if (!CompaniesByFederalState.TryGetValue(newCompany.TY_COM_FederalStateID, out List<C_Companies>? companies))
							{
								CompaniesByFederalState[newCompany.TY_COM_FederalStateID] = companies = [];
							}
							companies.Add(newCompany);
							DataService.DataRepository.C_Companies.Add(newCompany.C_CompanyID, newCompany);
							CompanyItem newItem = new (federalState, newCompany);
							federalState.Companies.Add(newItem);
							// Expands the parent, selects the new node and updates the parent's
							// displayed count.
							if (!federalState.IsExpanded) federalState.IsExpanded = true;
							newItem.IsSelected = true;
							federalState.RefreshCompanyCount();
						}
						else MessageBox.Show("Anlegen fehlgeschlagen.");
					}), "Anlegen des Betriebes.", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.AddItem(Company)");
				}
				break;
			case CompanyItemTypes.Company:
				{
					CompanyItem companyItem = (CompanyItem)SelectedItem;
					C_Objects newObject = new()
					{
						Name = "<Neues Objekt>",
						CostUnit = 0,
						H_Created = DateTime.Now,
						H_CreatedTokenID = StatusService.CurrentUser.U_UserID,
						IsActive = true,
						SummarizeWorkZonesForReport = true,
						C_CompanyID = companyItem.Child.C_CompanyID
					};
					DataService.DataRepository.Context.C_Objects.Add(newObject);
					DataService.DataRepository.SaveChanges((result =>
					{
						if (result)
						{
							if (!ObjectsByCompany.TryGetValue(newObject.C_CompanyID, out List<C_Objects>? objects))
							{
								ObjectsByCompany[newObject.C_CompanyID] = objects = [];
							}
							objects.Add(newObject);
							DataService.DataRepository.C_Objects.Add(newObject.C_ObjectID, newObject);
							// The new object node starts expanded so its work zones added below
							// are shown under it.
							ObjectItem newItem = new (companyItem, newObject) { IsExpanded = true };
							companyItem.Objects.Add(newItem);
							if (!companyItem.IsExpanded) companyItem.IsExpanded = true;
							newItem.IsSelected = true;
							companyItem.RefreshObjectCount();
							// The work zones need newObject.C_ObjectID, so they are created in a
							// second save nested in the first callback. The loop gives Numbers
							// "1", "2", "3" and "4".
							List<C_WorkZones> newWorkZones = [];
							for (int number = 1; number <= 4; number++)
							{
								C_WorkZones newWorkZone = new()
								{
									Number = number.ToString(),
									H_Created = DateTime.Now,
									H_CreatedTokenID = StatusService.CurrentUser.U_UserID,
									IsActive = true,
									C_ObjectID = newObject.C_ObjectID,
								};
								DataService.DataRepository.Context.C_WorkZones.Add(newWorkZone);
								newWorkZones.Add(newWorkZone);
							}
							// If this second save fails, the object stays saved and in the tree
							// without work zones, and only a message is shown.
							DataService.DataRepository.SaveChanges(result2 => 
							{
								if (result2)
								{
									foreach (C_WorkZones newWorkZone in newWorkZones)
									{
										if (!WorkZonesByObject.TryGetValue(newWorkZone.C_ObjectID, out List<C_WorkZones>? workZones))
										{
											WorkZonesByObject[newWorkZone.C_ObjectID] = workZones = [];
										}
										workZones.Add(newWorkZone);
										DataService.DataRepository.C_WorkZones.Add(newWorkZone.C_WorkZoneID, newWorkZone);
										WorkZoneItem newWorkZoneItem = new(newItem, newWorkZone);
										newItem.WorkZones.Add(newWorkZoneItem);
									}
									newItem.RefreshWorkzoneCount();
								}
								else MessageBox.Show("Anlegen der Reviere im neuen Objekt fehlgeschlagen.");
							}, "Anlegen der Reviere im neuen Objekt.", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.AddItem(WorkZonesInObject)");
						}
						else MessageBox.Show("Anlegen Objekt fehlgeschlagen.");
					}), "Anlegen des Objekts.", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.AddItem(Object)");
				}
				break;
			case CompanyItemTypes.Object:
				{
					ObjectItem objectItem = (ObjectItem)SelectedItem;
					// Number is the node's current work zone count plus one, as text: an object
					// showing 4 zones gives the new one "5".
					C_WorkZones newWorkZone = new ()
					{
						Number = (objectItem.WorkZones.Count + 1).ToString(),
						H_Created = DateTime.Now,
						H_CreatedTokenID = StatusService.CurrentUser.U_UserID,
						IsActive = true,
						C_ObjectID = objectItem.Child.C_ObjectID
					};
					DataService.DataRepository.Context.C_WorkZones.Add(newWorkZone);
					DataService.DataRepository.SaveChanges((result =>
					{
						if (result)
						{
							DataService.DataRepository.C_WorkZones.Add(newWorkZone.C_WorkZoneID, newWorkZone);
							WorkZoneItem newItem = new(objectItem, newWorkZone);
							objectItem.WorkZones.Add(newItem);
							if (!objectItem.IsExpanded) objectItem.IsExpanded = true;
							newItem.IsSelected = true;
							objectItem.RefreshWorkzoneCount();
						}
						else MessageBox.Show("Anlegen fehlgeschlagen.");
					}), "Anlegen des Reviers.", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.AddItem(Workzone)");
				}
				break;
			default:
				return;
		}
	}

	/// <summary>
	/// Work zones are leaves, so nothing can be added under them. All four Can methods also require
	/// HasUserWriteAccess, which is set only in Initialize.
	/// </summary>
	private bool CanAddItem()
	{
		return SelectedItem != null && SelectedItem.ItemType != CompanyItemTypes.WorkZone && HasUserWriteAccess;
	}

	private bool CanDeleteItem()
	{
		return SelectedItem is IModifiableCompanyItem && HasUserWriteAccess;
	}

	/// <summary>
	/// Save and undo are offered only while the selected item reports unsaved changes.
	/// </summary>
	private bool CanSaveItem()
	{
		return (SelectedItem is IModifiableCompanyItem item) && item.HasChanges() && HasUserWriteAccess;
	}

	private bool CanUndoItem()
	{
		return (SelectedItem is IModifiableCompanyItem item) && item.HasChanges() && HasUserWriteAccess;
	}

	/// <summary>
	/// Deletion is soft for the chosen entity: it is flagged inactive, stamped with time and user,
	/// and removed from the repository cache, the matching lookup and its parent's tree collection.
	/// For a company or object, the cache entries of all its descendants are removed too, while
	/// only the chosen row itself is flagged.
	/// </summary>
	private void DeleteItem()
	{
		// Returns without deleting when no user is logged in, because the token ID comes from that
		// user.
		if (SelectedItem == null || StatusService.CurrentUser == null) return;
		ICompanyItem item = SelectedItem;
		int tokenID = StatusService.CurrentUser.U_UserID;
		// Zur Sicherheit nochmal fragen
		MessageBoxResult result = MessageBox.Show($"Möchten Sie '{item.DisplayName}' wirklich löschen?", "Löschen bestätigen", MessageBoxButton.YesNo, MessageBoxImage.Question);
		if (result != MessageBoxResult.Yes) return;
		switch (item.ItemType)
		{
			case CompanyItemTypes.Company:
				{
					CompanyItem companyItem = (CompanyItem)item;
					companyItem.Child.IsActive = false;
					companyItem.Child.H_LastUpdate = DateTime.Now;
					companyItem.Child.H_LastUpdateTokenID = tokenID;
					// ToArray takes a snapshot before Remove changes the dictionary, since
					// removing entries while enumerating Values would throw.
					var C_Objects = DataService.DataRepository.C_Objects.Values.Where(x => x.C_CompanyID == companyItem.Child.C_CompanyID).ToArray();
					foreach (var C_Object in C_Objects)
					{
						var C_WorkZones = DataService.DataRepository.C_WorkZones.Values.Where(x => x.C_ObjectID == C_Object.C_ObjectID).ToArray();
						foreach (var C_WorkZone in C_WorkZones)
						{
							DataService.DataRepository.C_WorkZones.Remove(C_WorkZone.C_WorkZoneID);
						}
						DataService.DataRepository.C_Objects.Remove(C_Object.C_ObjectID);
					}
					DataService.DataRepository.C_Companies.Remove(companyItem.Child.C_CompanyID);
					if (CompaniesByFederalState.TryGetValue(companyItem.Child.TY_COM_FederalStateID, out List<C_Companies>? companies)) companies.Remove(companyItem.Child);
					companyItem.IsSelected = false;
					_ = companyItem.Parent.Companies.Remove(companyItem);
				}
				break;
			case CompanyItemTypes.Object:
				{
					ObjectItem objectItem = (ObjectItem)item;
					objectItem.Child.IsActive = false;
					objectItem.Child.H_LastUpdate = DateTime.Now;
					objectItem.Child.H_LastUpdateTokenID = tokenID;
					var C_WorkZones = DataService.DataRepository.C_WorkZones.Values.Where(x => x.C_ObjectID == objectItem.Child.C_ObjectID).ToArray();
					foreach (var C_WorkZone in C_WorkZones)
					{
						DataService.DataRepository.C_WorkZones.Remove(C_WorkZone.C_WorkZoneID);
					}
					DataService.DataRepository.C_Objects.Remove(objectItem.Child.C_ObjectID);
					// Also drops the object's user links from ObjectRelations.
					ObjectRelations.Remove(objectItem.Child.C_ObjectID);
					if (ObjectsByCompany.TryGetValue(objectItem.Child.C_CompanyID, out List<C_Objects>? objects)) objects.Remove(objectItem.Child);
					objectItem.IsSelected = false;
					_ = objectItem.Parent.Objects.Remove(objectItem);
				}
				break;
			case CompanyItemTypes.WorkZone:
				{
					WorkZoneItem workZone = (WorkZoneItem)item;
					workZone.Child.IsActive = false;
					workZone.Child.H_LastUpdate = DateTime.Now;
					workZone.Child.H_LastUpdateTokenID = tokenID;
					DataService.DataRepository.C_WorkZones.Remove(workZone.Child.C_WorkZoneID);
					if (WorkZonesByObject.TryGetValue(workZone.Child.C_ObjectID, out List<C_WorkZones>? workZones)) workZones.Remove(workZone.Child);
					workZone.IsSelected = false;
					_ = workZone.Parent.WorkZones.Remove(workZone);
				}
				break;
		}
		// One save covers every branch, with a null callback so no result is handled here. The
		// selection is cleared and the commands re-evaluated whatever the outcome.
		DataService.DataRepository.SaveChanges(null, "Löschen.", $"SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.DeleteItem({item.ItemType})");
		SelectedItem = null;
		RefreshCommands();
	}

	/// <summary>
	/// Commands are created before LoadData runs. TY_COM_FederalStates is sorted by ID, and that
	/// order becomes the order of the root nodes in LoadData.
	/// </summary>
	private void Initialize()
	{
		WorkUnits = [];
		foreach (var workUnit in DataService.DataRepository.TY_COM_WorkUnits.Values)
		{
			WorkUnits.Add(workUnit);
		}
		FederalStates = [];
		TY_COM_FederalStates = [.. DataService.DataRepository.TY_COM_FederalStates.Values.OrderBy(x => x.TY_COM_FederalStateID)];
		HasUserWriteAccess = StatusService.HasUserWriteAccess;
		AddItemCommand = new DelegateCommand(AddItem, CanAddItem);
		DeleteItemCommand = new DelegateCommand(DeleteItem, CanDeleteItem);
		UndoItemCommand = new DelegateCommand(UndoItem, CanUndoItem);
		SaveItemCommand = new DelegateCommand(SaveItem, CanSaveItem);
		LoadData();
	}

	private void LoadData()
	{
		// Chains the steps: wait for service initialization, refresh the repository, then run the
		// async operation. The tuple returned by its first delegate arrives in the second delegate
		// as result.Result.
		DataService.ContinueInitialized((IDataService c) =>
		{
			DataService.DataRepository.Refresh(() =>
			{
				DataService.ExecuteAsyncOperation((_) =>
				{
					// Keeps only relations whose object and user are both active. ToList runs the
					// query, so the grouping happens in memory.
					var objectRelations = (from x in DataService.Context.U_ObjectRelations.Where(x => x.C_Object.IsActive && x.U_User.IsActive).ToList()
                                           group x by x.C_ObjectID into y
										   select y).ToDictionary(x => x.Key, y => y.ToList());
					var craftTypes = DataService.Context.S_CraftTypes.Where(x => x.IsActive).OrderBy(x => x.ShortName).ToList();
					var objectCraftTypes = (from x in DataService.Context.C_Objects_CraftTypes.Where(x => x.IsActive && x.C_Object.IsActive).ToList()
											group x by x.C_ObjectID into y
											select y).ToDictionary(x => x.Key, y => y.ToList());
					// The lookups are assigned inside the operation, so they exist when the
					// completion callback builds FederalStateItem instances that receive this view
					// model.
					CompaniesByFederalState = (from x in DataService.DataRepository.C_Companies.Values
											   group x by x.TY_COM_FederalStateID into y
											   select y).ToDictionary(x => x.Key, y => y.ToList());
					ObjectsByCompany = (from x in DataService.DataRepository.C_Objects.Values
										group x by x.C_CompanyID into y
										select y).ToDictionary(x => x.Key, y => y.ToList());
					WorkZonesByObject = (from x in DataService.DataRepository.C_WorkZones.Values
										 group x by x.C_ObjectID into y
										 select y).ToDictionary(x => x.Key, y => y.ToList());
					return Tuple.Create(objectRelations, craftTypes, objectCraftTypes);
				}, (result) =>
				{
					ObjectRelations = result.Result.Item1;
					CraftTypes = result.Result.Item2;
					ObjectCraftTypes = result.Result.Item3;
					// The roots are built in a local collection and assigned once, so the property
					// changes a single time.
					ObservableCollection<FederalStateItem> federalStates = [];
					foreach (var federalState in TY_COM_FederalStates)
					{
						federalStates.Add(new FederalStateItem(this, federalState));
					}
					FederalStates = federalStates;
				}, true, "Lade Benutzerdaten für die Betriebsverwaltung", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.LoadData()");
			});
		});
	}

	/// <summary>
	/// The text is lower-cased and trimmed, and fewer than 3 characters counts as no search, which
	/// removes the filter. Numeric text also matches CompanyNumber or CostUnit. For example, "012"
	/// has length 3, parses to 12 and matches company number 12, while non-numeric text gives -1.
	/// </summary>
	private void OnSearchTextChanged()
	{
		string? normalizedSearchText = SearchText?.ToLower().Trim();
		int searchNumber = int.TryParse(normalizedSearchText ?? "", out int result) ? result : -1;
		SearchResult searchResult = new()
		{
			NoSearchText = string.IsNullOrWhiteSpace(normalizedSearchText) || normalizedSearchText.Length < 3
		};
		if (searchResult.NoSearchText)
		{
			CollectionViewSource.GetDefaultView(FederalStates).Filter = null;
		}
		else
		{
			foreach (FederalStateItem federalState in FederalStates)
			{
				foreach (C_Companies company in CompaniesByFederalState.GetValueOrDefault(federalState.Child.TY_COM_FederalStateID) ?? [])
				{
					// A company matches on its own name or number, or when any of its objects
					// matches. Every matching object ID is recorded even when the company already
					// matched.
					bool matchFound = company.CompanyName.ToLower().Contains(normalizedSearchText!) || company.CompanyNumber == searchNumber;
					foreach (C_Objects obj in ObjectsByCompany.GetValueOrDefault(company.C_CompanyID) ?? [])
					{
						if (obj.Name.ToLower().Contains(normalizedSearchText!) || obj.CostUnit == searchNumber)
						{
							matchFound = true;
							searchResult.MatchingObjects.Add(obj.C_ObjectID);
						}
					}
					if (matchFound)
					{
						searchResult.MatchingFederalStates.Add(federalState.Child.TY_COM_FederalStateID);
						searchResult.MatchingCompanies.Add(company.C_CompanyID);
					}
				}
			}
			// The filter also sets IsExpanded, so each time the view re-evaluates, matching states
			// open and all others close.
			CollectionViewSource.GetDefaultView(FederalStates).Filter = (object item) =>
			{
				FederalStateItem federalState = (FederalStateItem)item;
				federalState.IsExpanded = searchResult.MatchingFederalStates.Contains(federalState.Child.TY_COM_FederalStateID);
				return federalState.IsExpanded;
			};
		}
		// Runs in both branches, so clearing the search still reaches every state with
		// NoSearchText set.
		foreach (FederalStateItem federalState in FederalStates)
		{
			federalState.ApplySearch(searchResult);
		}
	}

	private void OnSelectedItemChanged()
	{
		RefreshCommands();
	}

	/// <summary>
	/// Re-evaluates all four commands so bound controls pick up changes to selection, write access
	/// or pending changes.
	/// </summary>
	public void RefreshCommands()
	{
		AddItemCommand.RaiseCanExecuteChanged();
		DeleteItemCommand.RaiseCanExecuteChanged();
		UndoItemCommand.RaiseCanExecuteChanged();
		SaveItemCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// Saves only when AcceptChanges returns true. The repository save's callback ignores its
	/// result, so the data service's own save runs even after a failed repository save.
	/// </summary>
	private void SaveItem()
	{
		if (SelectedItem is IModifiableCompanyItem item)
		{
			if (item.AcceptChanges())
			{
				DataService.DataRepository.SaveChanges((_) =>
				{
					DataService.SaveChanges(null, "Speichern der Betriebsdaten", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.SaveItem(UserData)");
				}, "Speichern der Betriebsdaten", "SOLVONEX.UI.Views.Modules.CompanyManagement.CompanyManagementViewVM.SaveItem(CompanyData)");
			}
		}
	}

	/// <summary>
	/// Refreshing afterwards disables save and undo once the item no longer reports changes.
	/// </summary>
	private void UndoItem()
	{
		if (SelectedItem is IModifiableCompanyItem item) item.RejectChanges();
		RefreshCommands();
	}

	public DelegateCommand AddItemCommand { get; private set; }
	public IDataService DataService { get; private set; }
	public DelegateCommand DeleteItemCommand { get; private set; }

	private ObservableCollection<FederalStateItem> _federalStates = [];
	public ObservableCollection<FederalStateItem> FederalStates
	{
		get => _federalStates;
		// The private setter goes through SetProperty, so bindings see the collection that
		// LoadData swaps in.
		private set => SetProperty(ref _federalStates, value);
	}

	public bool HasUserWriteAccess { get; private set; }
	/// <summary>
	/// Per object ID, the links whose object and user are both active. This stays null until
	/// LoadData completes.
	/// </summary>
	public Dictionary<int, List<U_ObjectRelations>> ObjectRelations { get; private set; }
	public DelegateCommand SaveItemCommand { get; private set; }

	private string? _searchText;
	public string? SearchText
	{
		get => _searchText;
		// Every change reruns the search at once.
		set => SetProperty(ref _searchText, value, OnSearchTextChanged);
	}

	private ICompanyItem? _selectedItem;
	public ICompanyItem? SelectedItem
	{
		get => _selectedItem;
		// Every selection change re-evaluates the commands.
		set => SetProperty(ref _selectedItem, value, OnSelectedItemChanged);
	}

	public INavigationStatusService StatusService { get; private set; }

	public List<TY_COM_FederalStates> TY_COM_FederalStates { get; private set; }

	public DelegateCommand UndoItemCommand { get; private set; }

	/// <summary>
	/// Filled in Initialize in the enumeration order of the repository cache.
	/// </summary>
	public ObservableCollection<TY_COM_WorkUnits> WorkUnits { get; private set; }
}
