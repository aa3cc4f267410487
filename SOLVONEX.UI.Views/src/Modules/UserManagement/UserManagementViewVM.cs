/*
 * Backs the user administration screen. It loads users from the data repository into UserItem
 * wrappers, tracks the selected user and exposes add, delete, undo and save commands that depend
 * on the write-access flag and on the selected item's pending changes. Users, DataResult and the
 * selection are only filled inside repository callbacks. Each successful save updates the
 * in-memory repository lookups and the Users list by hand. Saving a newly created internal user
 * can chain into CheckAutomatisms, which builds further records over three nested saves, and the
 * access-type picker is turned into a FilterString expression.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.FeatureFlags;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    [RegisterDependency]
    public class UserManagementViewVM : NavigationAwareViewModel
    {
        #region Fields

        /// <summary>
        /// Placeholder last name that AddUser gives every user it creates.
        /// </summary>
        public const string NEW_USER_NAME = "<neuer Benutzer>";

		private AccessTypeFilter _selectedAccessTypeFilter;
		private UserItem? _selectedUser;
		/// <summary>
		/// Starts empty so bindings have a collection until the LoadUserData callback replaces it
		/// through the Users setter.
		/// </summary>
		private ObservableCollection<UserItem> _users = new ObservableCollection<UserItem>();
        private string? _filterString;

        #endregion Fields

        #region Constructors

        public UserManagementViewVM(IDataService dataService, ILogger logger, IEventAggregator aggregator, INavigationStatusService statusService)
            : base(logger, aggregator)
        {
			// Both services are assigned before Initialize, which reads DataService for access
			// types and users and reads StatusService for the write-access flag.
			StatusService = statusService;
			DataService = dataService;
			Initialize();
        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<AccessTypeFilter> AccessTypeFilters { get; private set; }

        public DelegateCommand AddUserCommand { get; private set; }

        /// <summary>
        /// Read on each access from the status service and used as the creator and last-updater ID
        /// in every stamp set here.
        /// </summary>
        public int CurrentUserID => StatusService.CurrentUser.U_UserID;

        public IUserManagementDataResult DataResult { get; private set; }

        public IDataService DataService { get; }

        public DelegateCommand DeleteUserCommand { get; private set; }

        public bool HasUserWriteAccess { get; private set; }

        public DelegateCommand SaveUserCommand { get; private set; }

        public AccessTypeFilter SelectedAccessTypeFilter
        {
            get => _selectedAccessTypeFilter;
            set 
    {
				// Prism's SetProperty calls OnSelectedAccessTypeFilterChanged only when the value
				// actually differs, and that call rebuilds FilterString.
				SetProperty(ref _selectedAccessTypeFilter, value, OnSelectedAccessTypeFilterChanged);
			}
        }

        public UserItem? SelectedUser
        {
            get => _selectedUser;
            set
            {
                // Loads the new selection's relationships, then re-queries every command, since
                // Delete, Undo and Save all require a selected user.
                _selectedUser = value;
                OnSelectedUserChanged();
                RefreshCommands();
                RaisePropertyChanged();
            }
        }

        public INavigationStatusService StatusService { get; }

        public DelegateCommand UndoUserCommand { get; private set; }

        public ObservableCollection<TY_U_UserAccessTypes> UserAccessTypes { get; private set; }

        public ObservableCollection<UserItem> Users
        {
            get => _users;
            private set => SetProperty(ref _users, value);
        }

        #endregion Properties

        #region Methods

        private void AddUser()
        {
            // A new user starts with access type 3 and the placeholder name and is saved at once,
            // not through SaveUser.
            var newUser = new U_Users()
            {
                TY_U_UserAccessTypeID = 3,
                H_Created = DateTime.Now,
                H_CreatedTokenID = CurrentUserID,

                LastName = NEW_USER_NAME,
                IsActive = true
            };

            DataService.DataRepository.Context.U_Users.Add(newUser);
            DataService.DataRepository.SaveChanges((result) =>
            {
                if (result)
                {
                    // On success the entity is added to the repository lookup under its key after
                    // the save. A UserItem created with true as the new-user argument is then
                    // inserted at the top of the list and selected.
                    DataService.DataRepository.U_Users.Add(newUser.U_UserID, newUser);
                    var userItem = new UserItem(this, newUser, true);
                    Users.Insert(0, userItem);
                    SelectedUser = userItem;
                }
                else
                {
                    MessageBox.Show("Anlegen fehlgeschlagen.");
                }
            },
            "Anlegen des neuen Benutzers...",
            "SOLVONEX.UI.Views.Modules.UserManagement.UserManagementViewVM.AddUser()");
        }

        /// <summary>
        /// Only used by DeleteUserCommand, whose CanExecute requires a selected user.
        /// </summary>
        private void DeleteUser()
        {
            var deletedUser = SelectedUser;
            // Soft delete: the user row is deactivated and stamped before the save, not removed.
            deletedUser.Child.IsActive = false;
            deletedUser.Child.H_LastUpdate = DateTime.Now;
            deletedUser.Child.H_LastUpdateTokenID = CurrentUserID;
            DataService.DataRepository.SaveChanges((result) =>
            {
                if (result)
                {
                    // The deactivated user is captured before the save, because SelectedUser may
                    // change before the callback runs.
                    DataService.DataRepository.U_Users.Remove(deletedUser.Child.U_UserID);
                    Users.Remove(deletedUser);
                    // The selection is cleared only if it still points to the deleted item; after
                    // that the commands are re-queried.
                    if (SelectedUser == deletedUser)
                        SelectedUser =  null;
                    RefreshCommands();
                }
                else
                {
                    MessageBox.Show("Löschen nicht möglich.");
                }
            },
            "Löschen des Benutzers",
            "SOLVONEX.UI.Views.Modules.UserManagement.UserManagementViewVM.DeleteUser()");
        }

        private void Initialize()
        {
            UserAccessTypes = new ObservableCollection<TY_U_UserAccessTypes>();

            // The first entry has a null AccessType and stands for no filtering. One entry per
            // access type follows, in the order of the repository dictionary.
            AccessTypeFilters = new ObservableCollection<AccessTypeFilter>
            {
                new AccessTypeFilter
                {
                    DisplayName = "Alle",
                    AccessType = null
                }
            };

            foreach (var accessType in DataService.DataRepository.TY_U_UserAccessTypes.Values)
            {
                AccessTypeFilters.Add(new AccessTypeFilter
                {
                    DisplayName = accessType.Name,
                    AccessType = accessType
                });
            }
            // Selecting this entry leaves FilterString null. The commands do not exist yet, and
            // this does no harm because the filter setter never touches them.
            SelectedAccessTypeFilter = AccessTypeFilters.First();

            // The CanExecute lambdas read HasUserWriteAccess and SelectedUser each time they are
            // evaluated, so setting the flag after the commands exist still takes effect.
            AddUserCommand = new DelegateCommand(AddUser, () => HasUserWriteAccess);
            DeleteUserCommand = new DelegateCommand(DeleteUser, () => SelectedUser != null && HasUserWriteAccess);
            UndoUserCommand = new DelegateCommand(UndoUser, () => SelectedUser != null && SelectedUser.HasChanges() && HasUserWriteAccess);
            SaveUserCommand = new DelegateCommand(SaveUser, () => SelectedUser != null && SelectedUser.HasChanges() && HasUserWriteAccess);

            HasUserWriteAccess = StatusService.HasUserWriteAccess;

            // Users, UserAccessTypes, DataResult and the initial selection are only filled inside
            // this method's callbacks.
            LoadUserData();
        }

        private void LoadUserData()
        {
            // Refreshes the repository first, then loads the user relations. Users are read in the
            // innermost callback, after both steps have reported back.
            DataService.DataRepository.Refresh(() =>
            {
                DataService.UserManagementRepository.LoadUserRelations(result =>
                {
                    DataResult = result;

                    // Appends to the collection created in Initialize rather than replacing it.
                    foreach (var accessType in DataService.DataRepository.TY_U_UserAccessTypes.Values)
                        UserAccessTypes.Add(accessType);

                    // Built in a local collection and assigned once, so the Users setter raises
                    // one change notification instead of one per user.
                    ObservableCollection<UserItem> users = [];

                    // Sorted by last name, with ties broken by first name.
                    foreach (var user in DataService.DataRepository.U_Users.Values
                                .OrderBy((x) => x.LastName)
                                .ThenBy((x) => x.FirstName))
                    {
                        users.Add(new UserItem(this, user, false));
                    }
                    Users = users;
                    // Preselects the logged-in user. If that user is not in the list, SelectedUser
                    // becomes null and the commands that need a selection stay disabled.
                    SelectedUser = Users.FirstOrDefault((x) => x.Child.U_UserID == CurrentUserID);
                });
            });
        }

		public string? FilterString { 
			get => _filterString;
			set => SetProperty(ref _filterString, value);
		}

		private void OnSelectedAccessTypeFilterChanged()
		{
			// A null filter or the "Alle" entry gives null. Otherwise single quotes in the name
			// are doubled, so an access type named A'B yields [UserAccessTypeName] = 'A''B'.
			FilterString = SelectedAccessTypeFilter?.AccessType == null ? null : ("[UserAccessTypeName] = '" + SelectedAccessTypeFilter.AccessType.Name?.Replace("'", "''") + "'");
		}

		private void OnSelectedUserChanged()
        {
            if (SelectedUser != null)
            {
                // Reloads the relationships of the newly selected item; a null selection does
                // nothing.
                SelectedUser.RefreshRelationships();
            }
        }

        /// <summary>
        /// Re-runs the CanExecute lambdas defined in Initialize for all four commands.
        /// </summary>
        public void RefreshCommands()
        {
            AddUserCommand.RaiseCanExecuteChanged();
            SaveUserCommand.RaiseCanExecuteChanged();
            UndoUserCommand.RaiseCanExecuteChanged();
            DeleteUserCommand.RaiseCanExecuteChanged();
        }

        private void SaveUser()
        {
            // Captured locally so the later callbacks act on the user that was saved, even if the
            // selection changes in the meantime.
            var selectedUser = SelectedUser;
            // When AcceptChanges returns false, nothing is saved, but the view and the commands
            // are still refreshed below.
            if (selectedUser.AcceptChanges())
            {
                // Two saves run in sequence: first the repository save for the user, then
                // DataService's save for the relations. After that, CheckAutomatisms may build the
                // internal-user records and show the notice.
                DataService.DataRepository.SaveChanges((result) =>
                {
                    DataService.SaveChanges((_) =>
                    {
                        CheckAutomatisms(selectedUser, () => MessageBox.Show("Für den internen Benutzer wurde alles automatisch angelegt (Bereichsleiter, Arbeitnehmer, Kostenstelle)"));
                    },
                    "Speichern der Benutzer-Beziehungen.",
                    "SOLVONEX.UI.Views.Modules.UserManagement.UserManagementViewVM.SaveUser(Relations)");
                },
                "Speichern der Benutzerdaten.",
                "SOLVONEX.UI.Views.Modules.UserManagement.UserManagementViewVM.SaveUser(User)");
            }

            // Refreshes the default view of Users so edited values are displayed again.
            CollectionViewSource.GetDefaultView(Users).Refresh();
            RefreshCommands();
        }

        /// <summary>
        /// For a newly saved internal user (access type 2), builds a cost centre, a work zone, a
        /// second user with "bl" in its login and the user's own password, an employee and the
        /// linking relations. This runs only when the feature flag both exists and is enabled.
        /// completedAction runs after the last save succeeded.
        /// </summary>
        public void CheckAutomatisms(UserItem userItem, Action completedAction)
        {
            // All three conditions must hold; a missing flag skips the work just like a disabled
            // one.
            if (userItem.IsNewUser && userItem.TY_U_UserAccessTypeID == 2 // newly created and internal User
				&& FeatureFlags.HasFeatureFlag(FeatureFlags.UsersEnableInternalUserAutomatism) 
				&& FeatureFlags.IsEnabled(FeatureFlags.UsersEnableInternalUserAutomatism))
            {
                // Cleared before any save, so a later call for the same item does nothing even if
                // a save below fails.
                userItem.IsNewUser = false;

                var user = userItem.Child;

				// Single throws unless exactly one company has number 100. The cost unit is the
				// user ID plus 100000, so user 42 gets 100042, and the employee number below uses
				// the same formula.
				var newCostCenter = new C_Objects()
				{
					C_CompanyID = DataService.DataRepository.C_Companies.Values.Single((x) => x.CompanyNumber == 100).C_CompanyID,
					Name = user.LastName + ", " + user.FirstName,
					CostUnit = user.U_UserID + 100000,

					H_Created = DateTime.Now,
					H_CreatedTokenID = CurrentUserID
				};
				DataService.DataRepository.Context.C_Objects.Add(newCostCenter);

				// Each stage is nested in the previous save's callback because it uses IDs from
				// that stage. The work zone and employee point to the cost centre, and the
				// relations point to the employee and the second user.
				DataService.SaveChanges((c) =>
				{
					var newWorkzone = new C_WorkZones()
					{
						C_ObjectID = newCostCenter.C_ObjectID,
						Number = "1",

						H_Created = DateTime.Now,
						H_CreatedTokenID = CurrentUserID
					};
					DataService.DataRepository.Context.C_WorkZones.Add(newWorkzone);

                    // The second user copies Password and PasswordSalt from the original, gets
                    // "bl" appended to login and token, and gets access type 3.
                    var newInternalUser = new U_Users()
                    {
                        LastName = user.LastName,
                        FirstName = user.FirstName + " BL",
                        LoginName = user.LoginName + "bl",
                        Token = user.LoginName + "bl",
                        Password = user.Password,
                        PasswordSalt = user.PasswordSalt,
                        IsActive = true,

                        H_Created = DateTime.Now,
                        H_CreatedTokenID = CurrentUserID,
                        TY_U_UserAccessTypeID = 3
                    };
                    DataService.DataRepository.Context.U_Users.Add(newInternalUser);

                    // Employee with tax type 3, assigned to the new cost centre.
                    var newEmployee = new E_Employees
					{
						LastName = user.LastName,
						FirstName = user.FirstName + " AN",
						EmployeeNumber = user.U_UserID + 100000,
						TY_S_EmployeeTaxTypeID = 3,

						H_Created = DateTime.Now,
						H_CreatedTokenID = CurrentUserID,
						C_ObjectID = newCostCenter.C_ObjectID
					};
					DataService.DataRepository.Context.E_Employees.Add(newEmployee);

					DataService.SaveChanges((_) =>
					{
						var newEmployeeRelation = new U_EmployeeRelations
						{
							E_EmployeeID = newEmployee.E_EmployeeID,
							U_UserID = newInternalUser.U_UserID,
							TY_U_EmployeeRelationTypeID = 1,

							H_Created = DateTime.Now,
							H_CreatedTokenID = CurrentUserID
						};
						DataService.DataRepository.Context.U_EmployeeRelations.Add(newEmployeeRelation);

                        // Makes the original user the parent, with supervisor type 1, of the
                        // second user.
                        var newSupervisorRelation = new U_SupervisorRelations()
                        {
                            Parent_UserID = user.U_UserID,
                            Child_UserID = newInternalUser.U_UserID,
                            TY_U_SupervisorTypeID = 1,

                            H_Created = DateTime.Now,
                            H_CreatedTokenID = CurrentUserID
                        };
                        DataService.DataRepository.Context.U_SupervisorRelations.Add(newSupervisorRelation);

                        // The original user gets object relation type 2 to the cost centre; the
                        // second user gets type 1 below.
                        var newObjectRelation = new U_ObjectRelations()
                        {
                            U_UserID = user.U_UserID,
                            C_ObjectID = newCostCenter.C_ObjectID,
                            TY_U_ObjectRelationTypeID = 2,

                            H_Created = DateTime.Now,
                            H_CreatedTokenID = CurrentUserID
                        };
                        DataService.DataRepository.Context.U_ObjectRelations.Add(newObjectRelation);

                        var internalObjectRelation = new U_ObjectRelations()
                        {
                            U_UserID = newInternalUser.U_UserID,
                            C_ObjectID = newCostCenter.C_ObjectID,
                            TY_U_ObjectRelationTypeID = 1,

                            H_Created = DateTime.Now,
                            H_CreatedTokenID = CurrentUserID
                        };
                        DataService.DataRepository.Context.U_ObjectRelations.Add(internalObjectRelation);

                        // If this save fails, no lookup, list or callback below is updated.
                        DataService.DataRepository.SaveChanges((result) =>
                        {
							if (result)
							{
								// Indexer assignment adds the new entities to the repository
								// lookups, or replaces entries already stored under those IDs.
								DataService.DataRepository.E_Employees[newEmployee.E_EmployeeID] = newEmployee;
								DataService.DataRepository.U_Users[newInternalUser.U_UserID] = newInternalUser;
								DataService.DataRepository.C_Objects[newCostCenter.C_ObjectID] = newCostCenter;
								DataService.DataRepository.C_WorkZones[newWorkzone.C_WorkZoneID] = newWorkzone;

								// Added to the loaded relation lists so later reads of DataResult
								// include the new links without a reload.
								DataResult.U_EmployeeRelations.Add(newEmployeeRelation);
								DataResult.U_SupervisorRelations.Add(newSupervisorRelation);
								DataResult.U_ObjectRelations.Add(newObjectRelation);
								DataResult.U_ObjectRelations.Add(internalObjectRelation);

								// Appended at the end of Users, not at its sorted position.
								Users.Add(new UserItem(this, newInternalUser, false));
								// Re-reads the original user's relationships so they include the
								// links just added.
								userItem.RefreshRelationships();

								completedAction();
							}
						},
						"Lege automatisierte Benutzerstrukturen an",
						"SOLVONEX.UI.Views.Modules.UserManagement.UserManagementViewVM.UsersEnableInternalUserAutomatism");
                    },
					"Speichern der Daten...");
                },
                "Speichern der Daten...");
            }
        }

        private void UndoUser()
        {
            // Restores the selected item's fields from its entity; the command requires a
            // selection that has changes.
            SelectedUser.RejectChanges();
            RefreshCommands();
        }

        #endregion Methods
    }
}
