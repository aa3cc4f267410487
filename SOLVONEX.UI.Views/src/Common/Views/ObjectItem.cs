/*
 * Tree leaf for one object under a company, labeled with cost unit, name and, if known, craft type
 * short name. The node reaches its owner through Parent.Parent.Parent. When that owner is an
 * ObjectSelectorVM, construction adds the object's ID to SortedObjects, and selection sets the
 * owner's SelectedObject and expands the two nodes above. State ID and created or updated text are
 * read from the wrapped C_Objects record, with the company's state as fallback.
 */
using System;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Common.Views
{
    public class ObjectItem : CompanyItemViewModel<CompanyItem, C_Objects>
    {
        public ObjectItem(CompanyItem parent, C_Objects child)
            : base(CompanyItemTypes.Object, parent, child)
        {
            Initialize();
        }

        public string Created
        {
            get { return TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created); }
        }

        public FederalStates CurrentFederalState
        {
            // Maps the ID to a single bit: ID 1 gives 1, ID 3 gives 2^2 = 4.
            get { return (FederalStates)Math.Pow(2, CurrentFederalStateID - 1); }
        }
        public short CurrentFederalStateID
        {
            // The object's own state ID wins; a null ID falls back to the company's state.
            get { return Child.TY_COM_FederalStateID ?? Parent.Child.TY_COM_FederalStateID; }
        }
        public override string DisplayName
        {
            get
            {
                var displayName = string.Format("{0} - {1}", Child.CostUnit, Child.Name);
                if (Child.S_CraftTypeID != null)
                {
                    // The ContainsKey check leaves out an unknown craft type ID instead of letting
                    // the indexer throw.
                    if (Parent.Parent.Parent.DataService.DataRepository.S_CraftTypes.ContainsKey(Child.S_CraftTypeID.Value))
                    {
                        displayName += " / " + Parent.Parent.Parent.DataService.DataRepository.S_CraftTypes[Child.S_CraftTypeID.Value].ShortName;
                    }
                }
                return displayName;
            }
        }
        public bool IsFiltered { get; set; }

        public string Updated
        {
            get { return TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated); }
        }
        private void Initialize()
        {
            (Parent.Parent.Parent as ObjectSelectorVM)?.SortedObjects.Add(Child.C_ObjectID);
            IsInitialized = true;
        }

        protected override void OnIsSelectedChanged()
        {
            var owner = Parent.Parent.Parent as ObjectSelectorVM;
            // Only selection reacts; clearing IsSelected changes nothing here.
            if (IsSelected && owner != null)
            {
                owner.SelectedObject = this;
                IsFiltered = true;
                // Expands the grandparent and then the company so that the selected object is
                // visible in the tree.
                if (!Parent.Parent.IsExpanded)
                {
                    Parent.Parent.IsExpanded = true;
                }
                if (!Parent.IsExpanded)
                {
                    Parent.IsExpanded = true;
                }
            }
        }
    }
}
