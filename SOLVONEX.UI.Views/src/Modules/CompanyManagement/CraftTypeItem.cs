/*
 * Holds the editable monthly-hours target of one craft type for an object node. It pairs that
 * target with the stored object-craft-type record, which is null until a target is first accepted.
 * The target is kept as text, and each assignment is parsed and reformatted; after setup, the
 * object node is told of the change. AcceptChanges either creates a new record and adds it to the
 * data context, or updates the existing one and stamps the current user and time. RejectChanges
 * reloads the stored value.
 */
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    public class CraftTypeItem : BindableBase
    {
        private string? _MonthlyHoursTarget;

        public CraftTypeItem(ObjectItem parent, S_CraftTypes craftType, C_Objects_CraftTypes? objectCraftType)
        {
            Parent = parent;
            CraftType = craftType;
            ObjectCraftType = objectCraftType;
            Initialize();
        }

        private int CurrentUserID
        {
            get; set;
        }

        public bool IsInitialized
        {
            get; set;
        }

        public ObjectItem Parent
        {
            get; set;
        }

        public C_Objects_CraftTypes? ObjectCraftType
        {
            get; set;
        }

        public S_CraftTypes CraftType
        {
            get; set;
        }

        public string? MonthlyHoursTarget
        {
            get => _MonthlyHoursTarget;
            set
            {
                _MonthlyHoursTarget = value;
                OnMonthlyHoursTargetChanged();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// With no stored record and blank text there is nothing to compare, so the result is
        /// false. Otherwise the text is compared with the stored number's string form: no record
        /// and "40" compares "40" against "", so it counts as a change.
        /// </summary>
        public bool HasChanges => ObjectCraftType != null || !string.IsNullOrWhiteSpace(MonthlyHoursTarget)
            ? (MonthlyHoursTarget ?? "") != (ObjectCraftType?.MonthlyHoursTarget?.ToString() ?? "")
            : false;

        public string? Footer
        {
            get
            {
                if (ObjectCraftType != null)
                {
                    return TokenHelper.GetTokenString(ObjectCraftType.H_LastUpdate,
                        ObjectCraftType.H_LastUpdateTokenID, TokenType.Updated);
                }
                return "noch nicht bearbeitet";
            }
        }

        public string ToolTip => CraftType.Name + " - " + Footer;

        public IDataService DataService
        {
            // Reached through four Parent hops from the object node.
            get => Parent.Parent.Parent.Parent.DataService;
        }

        private void Initialize()
        {
            CurrentUserID = Parent.Parent.Parent.Parent.StatusService.CurrentUser.U_UserID;
            // RejectChanges loads the stored value before IsInitialized is set, so that first
            // assignment does not notify the object node.
            RejectChanges();
            IsInitialized = true;
        }

        public void RejectChanges()
        {
            MonthlyHoursTarget = PrimitiveConversions.GetStringFromDouble(ObjectCraftType?.MonthlyHoursTarget);
        }

        public void AcceptChanges()
        {
            int objectID = Parent.Child.C_ObjectID;
            double? monthlyHoursTarget = PrimitiveConversions.GetDoubleFromString(MonthlyHoursTarget);
            if (ObjectCraftType == null)
            {
                ObjectCraftType = new()
                {
                    C_ObjectID = objectID,
                    S_CraftTypeID = CraftType.S_CraftTypeID,
                    MonthlyHoursTarget = monthlyHoursTarget,
                    IsActive = true,
                    H_Created = DateTime.Now,
                    H_CreatedTokenID = CurrentUserID,
                    H_LastUpdate = DateTime.Now,
                    H_LastUpdateTokenID = CurrentUserID
                };
                DataService.Context.C_Objects_CraftTypes.Add(ObjectCraftType);
            }
            else if (ObjectCraftType.MonthlyHoursTarget != monthlyHoursTarget)
            {
                // An existing record is changed only when the parsed value differs, so its update
                // stamp stays as it was otherwise.
                ObjectCraftType.MonthlyHoursTarget = monthlyHoursTarget;
                ObjectCraftType.H_LastUpdate = DateTime.Now;
                ObjectCraftType.H_LastUpdateTokenID = CurrentUserID;
            }
            RaisePropertyChanged(nameof(ToolTip));
        }

        private void OnMonthlyHoursTargetChanged()
        {
            double? monthDouble = PrimitiveConversions.GetDoubleFromString(MonthlyHoursTarget);
            // Writes the backing field directly so the setter does not run again; text that
            // converts to null is cleared.
            _MonthlyHoursTarget = monthDouble != null ? PrimitiveConversions.GetStringFromDouble(monthDouble.Value) : null;
            if (IsInitialized)
                Parent.EscalateChanges();
        }
    }
}
