/*
 * Wraps one special-holiday entity for editing. The editable properties are working copies of the
 * entity's fields: RejectChanges loads them, HasChanges compares them and AcceptChanges writes
 * them back, so the entity stays untouched until AcceptChanges runs. The federal-state choice is
 * held as a FederalStateItem from the parent view model's shared list and mapped to the entity's
 * nullable state ID. DeleteCommand marks the entity inactive, drops the item from the parent's
 * list, saves through the parent's repository and then removes the entity from the repository
 * lookup.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.SpecialHolidays
{
    public class SpecialHolidayItem : BindableBase
    {
        #region Fields

        private bool _defaultGrantHoliday;
        private string _description;
        private string _name;
        private FederalStateItem _selectedFederalStateItem;
        private DateTime? _validFrom;
        private DateTime? _validUntil;
        private DateTime? _yearlyDate;
        #endregion Fields

        #region Constructors

        public SpecialHolidayItem(SpecialHolidaysViewVM parent, TY_COM_SpecialHolidays specialHoliday)
        {
            Parent = parent;
            SpecialHoliday = specialHoliday;

            // Parent and SpecialHoliday must be assigned first, because this reads the entity and
            // also Parent.FederalStates through FederalStateItems.
            RejectChanges();

            DeleteCommand = new(Delete);
        }

        #endregion Constructors

        #region Properties
        public bool DefaultGrantHoliday
        {
            get => _defaultGrantHoliday;
            set
            {
                _defaultGrantHoliday = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand DeleteCommand { get; set; }
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Reads the entity, not the edited Name, so the shown name changes only after
        /// AcceptChanges; a null name becomes an empty string.
        /// </summary>
        public string DisplayName => SpecialHoliday.Name ?? "";
        /// <summary>
        /// Every item reads the same list from the parent, so only states the parent has loaded can
        /// be selected.
        /// </summary>
        public List<FederalStateItem> FederalStateItems => Parent.FederalStates;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }
        public SpecialHolidaysViewVM Parent { get; }
        public FederalStateItem SelectedFederalStateItem
        {
            get => _selectedFederalStateItem;
            set
            {
                _selectedFederalStateItem = value;
                RaisePropertyChanged();
            }
        }
        public TY_COM_SpecialHolidays SpecialHoliday { get; }
        public DateTime? ValidFrom
        {
            get => _validFrom;
            set
            {
                _validFrom = value;
                RaisePropertyChanged();
            }
        }
        public DateTime? ValidUntil
        {
            get => _validUntil;
            set
            {
                _validUntil = value;
                RaisePropertyChanged();
            }
        }
        public DateTime? YearlyDate
        {
            get => _yearlyDate;
            set
            {
                _yearlyDate = value;
                RaisePropertyChanged();
            }
        }
        #endregion Properties

        #region Methods

        public void AcceptChanges()
        {
            SpecialHoliday.Name = Name;
            SpecialHoliday.Description = Description;
            SpecialHoliday.YearlyDate = YearlyDate;
            SpecialHoliday.TY_COM_FederalStateID = SelectedFederalStateItem?.Id;
            SpecialHoliday.DefaultGrantHoliday = DefaultGrantHoliday;
            SpecialHoliday.ValidFrom = ValidFrom;
            SpecialHoliday.ValidUntil = ValidUntil;

            // The update is stamped with the current local time and the parent's user ID even when
            // no field differs.
            SpecialHoliday.H_LastUpdate = DateTime.Now;
            SpecialHoliday.H_LastUpdateTokenID = Parent.UserID;

            // DisplayName is computed from SpecialHoliday.Name, so its binding has to be notified
            // after the write-back.
            RaisePropertyChanged(nameof(DisplayName));
        }

        public bool HasChanges()
        {
            // Compares each working copy with its entity field. Both sides of the state comparison
            // are nullable shorts, so no selection against a null state ID counts as equal. A
            // selected state with ID 3 against a null ID counts as a change.
            return Name != SpecialHoliday.Name ||
                Description != SpecialHoliday.Description ||
                YearlyDate != SpecialHoliday.YearlyDate ||
                (SelectedFederalStateItem?.Id ?? null) != (SpecialHoliday.TY_COM_FederalStateID ?? null) ||
                DefaultGrantHoliday != SpecialHoliday.DefaultGrantHoliday ||
                ValidFrom != SpecialHoliday.ValidFrom ||
                ValidUntil != SpecialHoliday.ValidUntil;
        }

        public void RejectChanges()
        {
            Name = SpecialHoliday.Name;
            Description = SpecialHoliday.Description;
            YearlyDate = SpecialHoliday.YearlyDate;
            // Id is a non-null short, so if the entity has no state ID, or one missing from the
            // list, no item matches and the selection becomes null.
            SelectedFederalStateItem = FederalStateItems.FirstOrDefault((x) => x.Id == (SpecialHoliday.TY_COM_FederalStateID ?? null));
            DefaultGrantHoliday = SpecialHoliday.DefaultGrantHoliday;
            ValidFrom = SpecialHoliday.ValidFrom;
            ValidUntil = SpecialHoliday.ValidUntil;
        }

        private void Delete()
        {
            // Soft delete: the row is flagged inactive and stamped instead of being removed from
            // the database.
            SpecialHoliday.IsActive = false;
            SpecialHoliday.H_LastUpdate = DateTime.Now;
            SpecialHoliday.H_LastUpdateTokenID = Parent.UserID;
            // The item leaves the parent's list before the save call runs.
            Parent.SpecialHolidays.Remove(this);
            Parent.DataService.DataRepository.SaveChanges(null, "Speichern der Daten...");
            // After the save call, the entity is dropped from the repository's ID-keyed lookup.
            Parent.DataService.DataRepository.TY_COM_SpecialHolidays.Remove(SpecialHoliday.TY_COM_SpecialHolidayID);
        }

        #endregion Methods
    }
}
