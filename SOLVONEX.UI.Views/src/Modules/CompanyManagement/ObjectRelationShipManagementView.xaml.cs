/*
 * Lets a user tick which active users of one access level are linked to an object under one of
 * three relation types, and writes each tick back. ObjectRelationShipManagementViewVM builds one
 * ObjectRelationShipItem per matching user and pre-checks it from the shared ObjectRelations
 * cache, which it reaches through its parent chain. The code-behind only loads the XAML. Ticking
 * an item sets HasChanges against the item's original value and refreshes commands on an owner
 * further up the chain. AcceptChanges on an item calls UpdateRelationShip, which adds, stamps or
 * removes the database row and keeps that object's cache list in step; RejectChanges restores the
 * original tick.
 */
using SOLVONEX.SharedLibrary;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Commands;
using System.ComponentModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using System.Collections.ObjectModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

/// <summary>
/// The checkbox list of one ObjectRelationShipManagementViewVM, which it gets as DataContext from the site's detail.
/// </summary>
public partial class ObjectRelationShipManagementView : UserControl
{
    public ObjectRelationShipManagementView()
    {
        InitializeComponent();
    }
}

/// <summary>
/// One checkbox row of the list. ChildID receives the user's U_UserID, and the item reports every
/// toggle to its parent view model's owners.
/// </summary>
public class ObjectRelationShipItem : BindableBase
{
    private bool _hasRelationShip;

    public int ChildID { get; private set; }
    public string DisplayName { get; set; }
    public bool HasChanges { get; private set; }
    /// <summary>
    /// Change tracking runs before PropertyChanged is raised, so HasChanges is already current when
    /// bindings react.
    /// </summary>
    public bool HasRelationShip
    {
        get => _hasRelationShip;
        set
        {
            _hasRelationShip = value;
            OnHasRelationShipChanged();
            RaisePropertyChanged(nameof(HasRelationShip));
        }
    }

    public bool IsInitialized { get; set; }
    public bool OriginalValue { get; set; }
    public ObjectRelationShipManagementViewVM Parent { get; private set; }

    public ObjectRelationShipItem(ObjectRelationShipManagementViewVM parent, int childID, string displayName,
        bool hasRelationShip)
    {
        Parent = parent;
        ChildID = childID;
        DisplayName = displayName;
        // This runs before Initialize sets IsInitialized, so OnHasRelationShipChanged skips
        // tracking and loading the value does not count as a change.
        HasRelationShip = hasRelationShip;
        OriginalValue = hasRelationShip;
        Initialize();
    }

    /// <summary>
    /// Persists the current tick through the parent view model and then makes it the new baseline.
    /// UpdateRelationShip runs even when nothing changed, and for a still-checked item it then only
    /// refreshes the row's last-update fields.
    /// </summary>
    public void AcceptChanges()
    {
        Parent.UpdateRelationShip(this);
        OriginalValue = HasRelationShip;
        HasChanges = false;
    }

    /// <summary>
    /// Acts only when a change is pending. Setting HasRelationShip back re-runs
    /// OnHasRelationShipChanged, which already recomputes HasChanges as false and refreshes
    /// commands.
    /// </summary>
    public void RejectChanges()
    {
        if (HasChanges)
        {
            HasRelationShip = OriginalValue;
            HasChanges = false;
        }
    }

    private void Initialize()
    {
        IsInitialized = true;
    }

    private void OnHasRelationShipChanged()
    {
        if (IsInitialized)
        {
            // Compares with OriginalValue, not with the previous value. Example: an item loaded as
            // true and then unticked gives true; ticking it again gives false.
            HasChanges = HasRelationShip != OriginalValue;
            // Commands are re-evaluated on the owner five parents up from the item on every toggle
            // after construction.
            Parent.Parent.Parent.Parent.Parent.RefreshCommands();
        }
    }
}
/// <summary>
/// Holds the list for one object (Parent.Child) and one relation type, and writes single items back
/// to the data context and the relation cache.
/// </summary>
public class ObjectRelationShipManagementViewVM : BindableBase
{
    private string _searchText;
    public ObjectItem Parent { get; private set; }
    public ObservableCollection<ObjectRelationShipItem> RelationshipItems { get; private set; }
    public string RelationShipManagementName { get; set; } // Z.B. Zugeordnete Bereichsleile, Innendienst oder Benutzer (nur lesen)
    public RelationshipTypes RelationshipType { get; set; } // Z.B. Bereichsleile, Innendienst oder Benutzer (nur lesen)

    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value; OnSearchTextChanged(); RaisePropertyChanged(nameof(SearchText));
        }
    }
    public ObjectRelationShipManagementViewVM(ObjectItem parent, RelationshipTypes relationShipType)
    {
        RelationshipType = relationShipType;
        Parent = parent;
        Initialize();
    }
    /// <summary>
    /// Data access is resolved through the parent chain on each use rather than stored.
    /// </summary>
    private IDataService DataService => Parent.Parent.Parent.Parent.DataService;

    /// <summary>
    /// The relation type fixes three things: the heading, the numeric relation type ID used in
    /// relation rows, and the user access level that is offered. Any other type throws
    /// NotImplementedException. IDs 1 to 3 must match the mapping in UpdateRelationShip.
    /// </summary>
    private void Initialize()
    {
        RelationshipItems = new ObservableCollection<ObjectRelationShipItem>();

        short objectRelationTypeID;
        UserAccessLevel accessLevel;
        int childID = Parent.Child.C_ObjectID;
        IList<int> objectRelationShips;

        switch (RelationshipType)
        {
            case RelationshipTypes.DivisionManagerToObjects:
                RelationShipManagementName = "Zugeordnete Bereichsleiter";
                objectRelationTypeID = 1;
                accessLevel = UserAccessLevel.DivisionManager;
                break;
            case RelationshipTypes.CentralUserToObjects:
                RelationShipManagementName = "Zugeordneter Innendienst";
                objectRelationTypeID = 2;
                accessLevel = UserAccessLevel.CentralUser;
                break;
            case RelationshipTypes.ReadOnlyUserToObjects:
                RelationShipManagementName = "Zugeordnete Nur Lesen Benutzer";
                objectRelationTypeID = 3;
                accessLevel = UserAccessLevel.ReadOnlyObjectsLimited;
                break;
            default:
                throw new NotImplementedException();
        };

        // The cache is keyed by object ID. An object without an entry yields an empty list, so
        // every user starts unchecked.
        if (Parent.Parent.Parent.Parent.ObjectRelations.TryGetValue(childID, out var objectRelations))
        {
            objectRelationShips = objectRelations.Where(x => x.TY_U_ObjectRelationTypeID == objectRelationTypeID)
                .Select(x => x.U_UserID).ToList();
        }
        else
        {
            objectRelationShips = new List<int>();
        }

        // Offers only active users whose access type equals the chosen level, sorted by last name
        // and then first name. An item is checked when the user's ID is among the object's
        // relations of this type.
        foreach (var user in DataService.DataRepository.U_Users.Values
                     .Where(x => x.IsActive && x.TY_U_UserAccessTypeID == (int)accessLevel)
                     .OrderBy(x => x.LastName).ThenBy(x => x.FirstName)
                     .ToList())
        {
            var currentRowID = user.U_UserID;
            RelationshipItems.Add(new ObjectRelationShipItem(
                    this,
                    currentRowID,
                    $"{user.LastName}, {user.FirstName}",
                    objectRelationShips.Contains(currentRowID)
                )
            );
        }
    }

    /// <summary>
    /// Sets the filter on the default collection view, so every binding using that view is
    /// filtered. Whitespace-only text clears the filter. Otherwise a case-insensitive substring
    /// test against the trimmed text applies, e.g. " mül " keeps "Müller, Anna".
    /// </summary>
    private void OnSearchTextChanged()
    {
        if (string.IsNullOrWhiteSpace(SearchText))
        {
            CollectionViewSource.GetDefaultView(RelationshipItems).Filter = null;
        }
        else
        {
            CollectionViewSource.GetDefaultView(RelationshipItems).Filter = (item) => ((ObjectRelationShipItem)item).DisplayName.ToLower().Contains(SearchText.ToLower().Trim());
        }
    }
    /// <summary>
    /// Called by an item's AcceptChanges. The relation type is mapped to the same IDs as in
    /// Initialize.
    /// </summary>
    public void UpdateRelationShip(ObjectRelationShipItem relationShipItem)
    {
        var now = DateTime.Now;
        var currentUserID = Parent.Parent.Parent.Parent.StatusService.CurrentUser.U_UserID;

        int childID = Parent.Child.C_ObjectID;
        int parentID = relationShipItem.ChildID;
        bool hasRelationShip = relationShipItem.HasRelationShip;
        short objectRelationTypeID;
        switch (RelationshipType)
        {
            case RelationshipTypes.DivisionManagerToObjects:
                objectRelationTypeID = 1;
                break;
            case RelationshipTypes.CentralUserToObjects:
                objectRelationTypeID = 2;
                break;
            case RelationshipTypes.ReadOnlyUserToObjects:
                objectRelationTypeID = 3;
                break;
            default:
                throw new NotImplementedException();
        };

        var objectRelations = Parent.Parent.Parent.Parent.ObjectRelations;

        // Gives the cache a list for this object, so the later indexed Contains, Add and Remove
        // calls cannot hit a missing key.
        if (!objectRelations.ContainsKey(childID))
        {
            objectRelations.Add(childID, new());
        }

        // Find takes the composite key in the order user ID, object ID, relation type ID.
        var relationShip = DataService.Context.U_ObjectRelations.Find(new object[] { parentID, childID, objectRelationTypeID });

        // For a checked item, a missing row is created with creation audit fields, and an existing
        // one only gets its last-update fields stamped. In both cases the row ends up in the cache
        // list exactly once.
        if (hasRelationShip)
        {
            if (relationShip is null)
            {
                var newRelationShip = new U_ObjectRelations
                {
                    U_UserID = parentID,
                    C_ObjectID = childID,
                    TY_U_ObjectRelationTypeID = objectRelationTypeID,
                    H_Created = now,
                    H_CreatedTokenID = currentUserID,
                };

                DataService.Context.U_ObjectRelations.Add(newRelationShip);
                relationShip = newRelationShip;
            }
            else
            {
                relationShip.H_LastUpdate = now;
                relationShip.H_LastUpdateTokenID = currentUserID;
            }

            if (!objectRelations[childID].Contains(relationShip))
            {
                objectRelations[childID].Add(relationShip);
            }
        }
        else if (relationShip is not null)
        {
            // For an unchecked item with an existing row, the row is removed from the context and
            // from the cache. An unchecked item with no row changes nothing.
            DataService.Context.U_ObjectRelations.Remove(relationShip);

            if (objectRelations[childID].Contains(relationShip))
            {
                objectRelations[childID].Remove(relationShip);
            }
        }
    }
}
