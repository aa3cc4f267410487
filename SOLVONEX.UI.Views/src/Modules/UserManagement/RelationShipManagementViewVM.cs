/*
 * Builds and edits the assignment list for one user, who is read from Parent.Child. Depending on
 * RelationShipType, construction lists division managers, employees or objects as RelationShipItem
 * entries and ticks those already linked in Parent.Parent.DataResult. UpdateRelationShip turns one
 * item's HasRelationShip flag into an added, touched or removed relation row. It writes that
 * change both to the data context and to the matching DataResult list, so a view model later built
 * from DataResult shows the same ticks. SearchText narrows the visible items through the
 * collection's default WPF view, leaving RelationshipItems itself unchanged.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    /// <summary>
    /// One instance manages a single relationship type for the user held in Parent.Child.
    /// Parent.Parent supplies the status service, the data service and the DataResult lists that
    /// every method reads or writes.
    /// </summary>
    public class RelationShipManagementViewVM : BindableBase
    {
        /// <summary>
        /// Backing field for SearchText; the filter predicate reads it through the property each
        /// time it tests an item.
        /// </summary>
        private String _searchText;

        #region CTOR
        /// <summary>
        /// Both properties must be assigned before Initialize runs, because Initialize reads
        /// Parent.Child, Parent.Parent and RelationShipType to pick and fill the list.
        /// </summary>
        public RelationShipManagementViewVM(RelationshipTypes relationShipType, UserItem parent)
        {
            Parent = parent;
            RelationShipType = relationShipType;
            Initialize();
        }
        #endregion //CTOR

        #region PROPERTY
        public UserItem Parent { get; private set; }
        /// <summary>
        /// Created once in Initialize and never replaced, so the default collection view that the
        /// search filter attaches to stays the same object.
        /// </summary>
        public ObservableCollection<RelationShipItem> RelationshipItems { get; private set; }
        public String RelationShipManagementName { get; set; }
        public RelationshipTypes RelationShipType { get; private set; }
        public String SearchText
        {
            get { return this._searchText; }
            set
            {
                // The field is stored first so that OnSearchTextChanged and the filter it installs
                // see the new text; PropertyChanged is raised only after the view has been
                // refiltered.
                this._searchText = value;
                this.OnSearchTextChanged();
                RaisePropertyChanged();
            }
        }

        #endregion //PROPERTY

        #region PUBLIC
        /// <summary>
        /// Persists the checked state of one item for the edited user. When HasRelationShip is
        /// true, a missing row is created and an existing row only gets its last-update stamp. When
        /// it is false, an existing row is removed and a missing one is left alone.
        /// RelationshipTypes values with no case here change nothing.
        /// </summary>
        public void UpdateRelationShip(RelationShipItem relationShipItem)
        {
            // Taken once per call, so a row's H_Created or H_LastUpdate and its token ID describe
            // the same moment.
            DateTime now = DateTime.Now;
            // The signed-in user's ID, recorded as H_CreatedTokenID or H_LastUpdateTokenID on the
            // touched row.
            int currentAuthUserID = this.Parent.Parent.StatusService.CurrentUser.U_UserID;
            // x is the ID of the listed entity (user, employee or object) and y is the edited
            // user; every lookup below passes the key values in the order (y, x).
            int x = relationShipItem.ChildID;
            int y = this.Parent.Child.U_UserID;
            bool hasRelationShip = relationShipItem.HasRelationShip;

            switch (this.RelationShipType)
            {
                case RelationshipTypes.CentralUserToDivisionManager:
                    // Supervisor rows store the edited user as Parent_UserID and the listed
                    // division manager as Child_UserID; a new row gets supervisor type 1.
                    var supervisorRelation = this.Parent.Parent.DataService.Context.U_SupervisorRelations.Find(y,x);
                    if (hasRelationShip)
                    {
                        if(supervisorRelation == null)
                        {
                            supervisorRelation = new U_SupervisorRelations()
                            {
                                Parent_UserID = y,
                                Child_UserID = x,
                                TY_U_SupervisorTypeID = (short)1, //'Vorarbeiter'
                                H_Created = now,
                                H_CreatedTokenID = currentAuthUserID
                            };
                            this.Parent.Parent.DataService.Context.U_SupervisorRelations.Add(supervisorRelation);
                        }
                        else
                        {
                            // Re-ticking an existing row changes only its audit fields; its type
                            // and IDs stay as stored.
                            supervisorRelation.H_LastUpdate = now;
                            supervisorRelation.H_LastUpdateTokenID = currentAuthUserID;
                        }

                        // The Contains check keeps DataResult free of duplicates when the row was
                        // already listed there, for example when it was loaded earlier or added by
                        // a previous tick.
                        if (!this.Parent.Parent.DataResult.U_SupervisorRelations.Contains(supervisorRelation))
                        {
                            this.Parent.Parent.DataResult.U_SupervisorRelations.Add(supervisorRelation);
                        }
                    }
                    else if (supervisorRelation != null)
                    {
                        // Removal is applied to both the context and DataResult, so Initialize no
                        // longer ticks this entry for the user.
                        this.Parent.Parent.DataService.Context.U_SupervisorRelations.Remove(supervisorRelation);
                        this.Parent.Parent.DataResult.U_SupervisorRelations.Remove(supervisorRelation);
                    }
                    break;
                case RelationshipTypes.DivisionManagerToEmployee:
                    // Employee rows link the edited user (U_UserID) to an employee (E_EmployeeID)
                    // with relation type 1, and follow the same create, touch or remove steps as
                    // supervisor rows.
                    var employerRelation = this.Parent.Parent.DataService.Context.U_EmployeeRelations.Find(y, x);
                    if (hasRelationShip)
                    {
                        if (employerRelation == null)
                        {
                            employerRelation = new U_EmployeeRelations()
                            {
                                U_UserID = y,
                                E_EmployeeID = x,
                                TY_U_EmployeeRelationTypeID = (short)1,
                                H_Created = now,
                                H_CreatedTokenID = currentAuthUserID
                            };
                            this.Parent.Parent.DataService.Context.U_EmployeeRelations.Add(employerRelation);
                        }
                        else
                        {
                            employerRelation.H_LastUpdate = now;
                            employerRelation.H_LastUpdateTokenID = currentAuthUserID;
                        }

                        if (!this.Parent.Parent.DataResult.U_EmployeeRelations.Contains(employerRelation))
                        {
                            this.Parent.Parent.DataResult.U_EmployeeRelations.Add(employerRelation);
                        }
                    }
                    else if (employerRelation != null)
                    {
                        this.Parent.Parent.DataService.Context.U_EmployeeRelations.Remove(employerRelation);
                        this.Parent.Parent.DataResult.U_EmployeeRelations.Remove(employerRelation);
                    }
                    break;
                case RelationshipTypes.DivisionManagerToObjects:
                case RelationshipTypes.CentralUserToObjects:
                case RelationshipTypes.ReadOnlyUserToObjects:
                    short objectRelationTypeID;
                    // Maps the three object relationship types to the row type ID 1, 2 or 3; the
                    // same mapping is repeated in Initialize and the two must stay in step.
                    switch (this.RelationShipType)
                    {
                        case RelationshipTypes.DivisionManagerToObjects:
                            objectRelationTypeID = (short)1; //Stammteam
                            break;
                        case RelationshipTypes.CentralUserToObjects:
                            objectRelationTypeID = (short)2; //Wechselteam
                            break;
                        case RelationshipTypes.ReadOnlyUserToObjects:
                            objectRelationTypeID = (short)3; //Standortleiter
                            break;
                        default:
                            throw new NotSupportedException("relationship type not supported here");
                    }
                    // The key includes the type ID, so one user and one object can hold a separate
                    // row per type. Unticking an object in one list therefore leaves that user's
                    // rows of the other types in place.
                    var objectRelation = this.Parent.Parent.DataService.Context.U_ObjectRelations.Find(y, x, objectRelationTypeID);
                    if (hasRelationShip)
                    {
                        if (objectRelation == null)
                        {
                            objectRelation = new U_ObjectRelations()
                            {
                                U_UserID = y,
                                C_ObjectID = x,
                                TY_U_ObjectRelationTypeID = objectRelationTypeID,
                                H_Created = now,
                                H_CreatedTokenID = currentAuthUserID
                            };
                            this.Parent.Parent.DataService.Context.U_ObjectRelations.Add(objectRelation);
                        }
                        else
                        {
                            objectRelation.H_LastUpdate = now;
                            objectRelation.H_LastUpdateTokenID = currentAuthUserID;
                        }

                        if (!this.Parent.Parent.DataResult.U_ObjectRelations.Contains(objectRelation))
                        {
                            this.Parent.Parent.DataResult.U_ObjectRelations.Add(objectRelation);
                        }
                    }
                    else if(objectRelation != null)
                    {
                        this.Parent.Parent.DataService.Context.U_ObjectRelations.Remove(objectRelation);
                        this.Parent.Parent.DataResult.U_ObjectRelations.Remove(objectRelation);
                    }
                    break;
            }
        }
        #endregion //PUBLIC

        #region PRIVATE
        /// <summary>
        /// Fills RelationshipItems from the data repository and sets the caption. Each item's
        /// checked flag is true when a matching relation for the edited user exists in DataResult,
        /// not in the data context.
        /// </summary>
        private void Initialize()
        {
            this.RelationshipItems = new ObservableCollection<RelationShipItem>();

            var parentUserID = this.Parent.Child.U_UserID;
            switch (this.RelationShipType)
            {
                case RelationshipTypes.CentralUserToDivisionManager:
                    this.RelationShipManagementName = "Zugeordnete Bereichsleiter";
                    // Division managers are the users with access type 3, keyed by user ID for the
                    // membership test that follows.
                    var divisionManagers = this.Parent.Parent.DataService.DataRepository.U_Users.Values
                        .Where(x => x.TY_U_UserAccessTypeID == 3)
                        .ToDictionary(x => x.U_UserID);

                    // Only supervisor rows whose child is currently a division manager count, so a
                    // link to a user with another access type produces no ticked item.
                    var supervisorIds = this.Parent.Parent.DataResult.U_SupervisorRelations
                        .Where(x => x.Parent_UserID == parentUserID && divisionManagers.ContainsKey(x.Child_UserID))
                        .Select(x => x.Child_UserID)
                        .ToList();

                    // The edited user is left out of their own list. Entries sort by last name and
                    // then first name and display as "LastName, FirstName".
                    foreach(var user in divisionManagers.Values
                        .Where(x => x.U_UserID != parentUserID)
                        .OrderBy(x => x.LastName ).ThenBy(x => x.FirstName)
                        .ToList())
                    {
                        var id = user.U_UserID;
                        this.RelationshipItems.Add(new RelationShipItem(this, id,
                            String.Format("{0}, {1}", user.LastName, user.FirstName),
                            supervisorIds.Contains(id)));
                    }

                    break;

                case RelationshipTypes.DivisionManagerToEmployee:
                    this.RelationShipManagementName = "Zugeordnete Arbeitnehmer";

                    // IDs of employees already linked to the edited user, used to preset each
                    // item's checked flag.
                    var employeeIds = this.Parent.Parent.DataResult.U_EmployeeRelations
                        .Where(x => x.U_UserID == parentUserID)
                        .Select(x => x.E_EmployeeID)
                        .ToList();

                    // Every employee in the repository is listed, ordered by EmployeeNumber and
                    // displayed as "number - last name, first name".
                    foreach (var employee in this.Parent.Parent.DataService.DataRepository.E_Employees.Values
                        .OrderBy(x => x.EmployeeNumber)
                        .ToList())
                    {
                        var id = employee.E_EmployeeID;
                        this.RelationshipItems.Add(new RelationShipItem(this, id,
                            $"{employee.EmployeeNumber} - {employee.LastName}, {employee.FirstName}",
                            employeeIds.Contains(id)));
                    }

                    break;

                case RelationshipTypes.DivisionManagerToObjects:
                case RelationshipTypes.CentralUserToObjects:
                case RelationshipTypes.ReadOnlyUserToObjects:
                    short objectRelationTypeID;
                    switch (this.RelationShipType)
                    {
                        case RelationshipTypes.DivisionManagerToObjects:
                            objectRelationTypeID = (short)1; //Stammteam
                            break;
                        case RelationshipTypes.CentralUserToObjects:
                            objectRelationTypeID = (short)2; //Wechselteam
                            break;
                        case RelationshipTypes.ReadOnlyUserToObjects:
                            objectRelationTypeID = (short)3; //Standortleiter
                            break;
                        default:
                            throw new NotSupportedException("relationship type not supported here");
                    }

                    this.RelationShipManagementName = "Zugeordnete Objekte";

                    // Only rows of the type selected above count, so the same object can be ticked
                    // in one object list and unticked in another.
                    var objectIds = this.Parent.Parent.DataResult.U_ObjectRelations
                        .Where(x => x.U_UserID == parentUserID && x.TY_U_ObjectRelationTypeID == objectRelationTypeID)
                        .Select(x => x.C_ObjectID)
                        .ToList();

                    var objectItemList = new List<RelationShipItem>();
                    foreach (var objItem in this.Parent.Parent.DataService.DataRepository.C_Objects.Values
                        .OrderBy(x => x.CostUnit)
                        .ToList())
                    {
                        var id = objItem.C_ObjectID;
                        // Each object's company and that company's federal state supply the first
                        // two parts of the display text.
                        var company = this.Parent.Parent.DataService.DataRepository.C_Companies[objItem.C_CompanyID];
                        var federalState = this.Parent.Parent.DataService.DataRepository.TY_COM_FederalStates.Values.FirstOrDefault(x => x.TY_COM_FederalStateID == company.TY_COM_FederalStateID);

                        // The display text reads "state / company number / cost unit - name", for
                        // example "BY / 12 / 4711 - Lager".
                        objectItemList.Add(new RelationShipItem(this, id,
                            $"{federalState.ShortName} / {company.CompanyNumber} / {objItem.CostUnit} - {objItem.Name}",
                            objectIds.Contains(id)));
                    }
                    // The loop order by CostUnit is superseded by this sort on DisplayName, which
                    // is stable, so CostUnit order only decides between equal display texts.
                    this.RelationshipItems.AddNewRange(objectItemList.OrderBy(x => x.DisplayName));
                    break;
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Installs or clears the filter on the default view of RelationshipItems. The view
        /// refilters when its Filter is assigned, so the bound list updates at once while the items
        /// and their checked flags stay in the collection.
        /// </summary>
        private void OnSearchTextChanged()
        {
            // Hol die Standard-Sicht für deine Liste
            var defaultView = CollectionViewSource.GetDefaultView(this.RelationshipItems);

            // Empty or whitespace-only text removes the filter and shows every item again.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                // Wenn der Filter leer ist: Lösche den aktuellen Filter.
                defaultView.Filter = null;
            }
            else
            {
                // Wenn ein Text eingegeben wird: Gefiltert wird die Liste auf Basis des Filter-Prädikates
                defaultView.Filter = item =>
                {
                    RelationShipItem relationItem = item as RelationShipItem;
                    // Case-insensitive substring match against the trimmed search text: typing "
                    // mül " shows "Müller, Anna" but hides "Meier, Jan".
                    return relationItem.DisplayName.ToLower().Contains(this.SearchText.ToLower().Trim());
                };
            }
        }
        #endregion Event
    }
}
