/*
 * Tracks one child entry's relationship flag for RelationShipManagementViewVM and keeps the loaded
 * value so edits can be detected, committed or undone. After construction, each change to
 * HasRelationShip recomputes HasChanges and asks the object three Parent levels up to refresh its
 * commands. AcceptChanges passes the item to the parent's UpdateRelationShip before taking the
 * current value as the new baseline, and RejectChanges restores that baseline.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    public class RelationShipItem : BindableBase
    {
        #region Fields

        private bool _hasRelationShip;

        #endregion

        /// <summary>
        /// Initialize runs last, so the constructor's own assignment of HasRelationShip is not
        /// counted as a change and does not call up the Parent chain.
        /// </summary>
        public RelationShipItem(RelationShipManagementViewVM parent, int childID, string displayName, bool hasRelationShip)
        {
            Parent = parent;
            ChildID = childID;
            DisplayName = displayName;
            HasRelationShip = hasRelationShip;
            OriginalValue = hasRelationShip;
            Initialize();
        }

        #region PublicProperties

        public int ChildID { get; private set; }

        public string DisplayName { get; set; }

        public bool HasChanges { get; private set; }

        public bool HasRelationShip
        {
            get { return _hasRelationShip; }
            set { _hasRelationShip = value;
                OnHasRelationShipChanged();
                base.RaisePropertyChanged();
            }
        }

        public bool IsInitialized { get; set; }

        public bool OriginalValue { get; set; }

        public RelationShipManagementViewVM Parent { get; private set; }

        #endregion
        #region Methods

        public void AcceptChanges()
        {
            Parent.UpdateRelationShip(this);
            OriginalValue = HasRelationShip;
            HasChanges = false;
        }

        public void RejectChanges()
        {
            if (HasChanges)
            {
                // Assigning through the setter recomputes HasChanges as false and refreshes
                // commands.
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
                HasChanges = HasRelationShip != OriginalValue;
                Parent.Parent.Parent.RefreshCommands();
            }
        }

        #endregion
    }
}
