/*
 * Presents one field of a week schedule, chosen by WeekRowType, as seven per-day string properties
 * that a data grid can bind to. Every read and write goes through the indexer, which switches on
 * RowType to pick the matching WeekDayController property in the dictionary owned by the parent
 * view model. The Value properties raise their own change events. ClearColumn and PopulateValue
 * write to the controller directly and then call Refresh, so the grid re-reads the cell. RowType
 * and Parent are set once in the constructor, so a row always shows the same field.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Controls.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <summary>
    /// One grid row showing a single field across all seven weekdays; each cell reads and writes
    /// the matching WeekDayController.
    /// </summary>
    public class WeekRowItem : BindableBase, IEditableObject
    {
        #region Constructors

        /// <summary>
        /// Parent must not be null, because every cell access goes through Parent.DayControllers.
        /// </summary>
        public WeekRowItem(ZoneScheduleSettingsViewVM parent, WeekRowType rowType)
        {
            Parent = parent;

            RowType = rowType;

            Initialize();
        }

        #endregion

        public Dictionary<DayOfWeek, WeekDayController> DayControllers
        {
            // Shares the parent's dictionary, so all rows edit the same per-day controllers.
            get { return Parent.DayControllers; }
        }

        public bool IsReadOnly
        {
            // HoursTotal and DayRate rows reject paste and clear operations.
            get { return RowType == WeekRowType.HoursTotal || RowType == WeekRowType.DayRate; }
        }

        /// <summary>
        /// Only the constructor sets this, so the row stays tied to the view model it was created
        /// for.
        /// </summary>
        public ZoneScheduleSettingsViewVM Parent { get; private set; }

        /// <summary>
        /// Gets or sets the value of this row for the specified day.
        /// </summary>
        /// <param name="column">Day of the week.</param>
        /// <returns>Value of this row for the specified day.</returns>
        public string this[DayOfWeek column]
        {
            get
            {
                // Each read looks up the controller for the day, so a day missing from the
                // dictionary throws KeyNotFoundException before the field is reached.
                switch (RowType)
                {
                    case WeekRowType.HoursTotal:
                        return DayControllers[column].HoursTotal;

                    case WeekRowType.ManualAdvice:
                        return DayControllers[column].ManualAdvice;

                    case WeekRowType.DayRate:
                        return DayControllers[column].DayRate;

                    case WeekRowType.WorkStart:
                        return DayControllers[column].WorkStart;

                    case WeekRowType.WorkEnd:
                        return DayControllers[column].WorkEnd;

                    case WeekRowType.WorkBreak:
                        return DayControllers[column].WorkBreak;

                    case WeekRowType.WorkBreakNight:
                        return DayControllers[column].WorkBreakNight;

                    default:
                        // Any WeekRowType value outside the seven listed cases makes both the
                        // getter and the setter throw, including values cast from out-of-range
                        // integers.
                        throw new NotSupportedException("row type not supported");
                }


            }
            // The setter does not check IsReadOnly, so writing through the indexer or a Value
            // property still changes HoursTotal and DayRate; only ClearColumn and PopulateValue
            // check that flag.
            set
            {
                switch (RowType)
                {
                    case WeekRowType.HoursTotal:
                        DayControllers[column].HoursTotal=value;
                        break;

                    case WeekRowType.ManualAdvice:
                        DayControllers[column].ManualAdvice = value;
                        break;

                    case WeekRowType.DayRate:
                        DayControllers[column].DayRate = value;
                        break;

                    case WeekRowType.WorkStart:
                        DayControllers[column].WorkStart = value;
                        break;

                    case WeekRowType.WorkEnd:
                        DayControllers[column].WorkEnd = value;
                        break;

                    case WeekRowType.WorkBreak:
                        DayControllers[column].WorkBreak = value;
                        break;

                    case WeekRowType.WorkBreakNight:
                        DayControllers[column].WorkBreakNight = value;
                        break;

                    default:
                        throw new NotSupportedException("row type not supported");

                }

            }
        }

        /// <summary>
        /// The setter raises its own change event, while edits made through the indexer rely on
        /// Refresh.
        /// </summary>
        public string ValueFriday
        {
            // Each Value property maps one fixed DayOfWeek onto the indexer, so the grid columns
            // bind by name and not by day index.
            get { return this[DayOfWeek.Friday]; }
            set
            {
                // The controller is updated before the notification, so a binding that re-reads
                // ValueFriday gets the new value.
                this[DayOfWeek.Friday] = value;
                RaisePropertyChanged("ValueFriday");
            }
        }

        public string ValueMonday
        {
            get { return this[DayOfWeek.Monday]; }
            set
            {
                this[DayOfWeek.Monday] = value;
                RaisePropertyChanged("ValueMonday");
            }
        }

        public string ValueSaturday
        {
            get { return this[DayOfWeek.Saturday]; }
            set
            {
                this[DayOfWeek.Saturday] = value;
                RaisePropertyChanged("ValueSaturday");
            }
        }

        public string ValueSunday
        {
            get { return this[DayOfWeek.Sunday]; }
            set
            {
                this[DayOfWeek.Sunday] = value;
                RaisePropertyChanged("ValueSunday");
            }
        }

        public string ValueThursday
        {
            get { return this[DayOfWeek.Thursday]; }
            set
            {
                this[DayOfWeek.Thursday] = value;
                RaisePropertyChanged("ValueThursday");
            }
        }

        public string ValueTuesday
        {
            get { return this[DayOfWeek.Tuesday]; }
            set
            {
                this[DayOfWeek.Tuesday] = value;
                RaisePropertyChanged("ValueTuesday");
            }
        }

        public string ValueWednesday
        {
            get { return this[DayOfWeek.Wednesday]; }
            set
            {
                this[DayOfWeek.Wednesday] = value;
                RaisePropertyChanged("ValueWednesday");
            }
        }

        /// <summary>
        /// Fixed at construction; the indexer, ClearColumn and PopulateValue all switch on this
        /// value.
        /// </summary>
        public WeekRowType RowType { get; private set; }
        /// <summary>
        /// The IEditableObject methods are empty; edits go straight into the controllers with no
        /// buffering or rollback.
        /// </summary>
        public void BeginEdit()
        {

        }

        public void CancelEdit()
        {

        }

        /// <summary>
        /// Read-only rows are left untouched; otherwise the day's field is set to null, which
        /// clears the controller value.
        /// </summary>
        public void ClearColumn(DayOfWeek column)
        {
            // A read-only row ignores the request and raises no notification.
            if (!IsReadOnly)
            {
                switch (RowType)
                {
                    case WeekRowType.HoursTotal:
                        DayControllers[column].HoursTotal = null;
                        break;
                    case WeekRowType.ManualAdvice:
                        DayControllers[column].ManualAdvice = null;
                        break;
                    case WeekRowType.DayRate:
                        DayControllers[column].DayRate = null;
                        break;
                    case WeekRowType.WorkStart:
                        DayControllers[column].WorkStart = null;
                        break;
                    case WeekRowType.WorkEnd:
                        DayControllers[column].WorkEnd = null;
                        break;
                    case WeekRowType.WorkBreak:
                        DayControllers[column].WorkBreak = null;
                        break;
                    case WeekRowType.WorkBreakNight:
                        DayControllers[column].WorkBreakNight = null;
                        break;
                    default:
                        throw new NotSupportedException("row type not supported");

                }

                // Raises the cell notification, because setting the controller through the
                // dictionary does not notify this row.
                Refresh(column);

            }

        }

        public void EndEdit()
        {

        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Applies one pasted cell: it maps the grid's column index to a weekday, writes the source
        /// text into that day's controller field for this row type, and notifies the cell.
        /// </summary>
        public void PopulateValue(DataGridCellPopulateInfo info)
        {

            // A read-only row drops the pasted value without any error, so a paste across several
            // rows still goes on for the editable ones.
            if (!IsReadOnly)
            {
                // The target column index counts from Monday while DayOfWeek counts from Sunday,
                // so index 0 gives Monday and index 6 gives (6+1)%7 = 0, Sunday.
                DayOfWeek dayOfWeek = (DayOfWeek)((info.TargetIndex + 1) % 7);

                switch (RowType)
                {
                    case WeekRowType.HoursTotal:
                        // Pasted text goes through the same setters as typing, so it is validated
                        // and marks the day as required.
                        DayControllers[dayOfWeek].HoursTotal = info.SourceValue;
                        break;
                    case WeekRowType.ManualAdvice:
                        DayControllers[dayOfWeek].ManualAdvice = info.SourceValue;
                        break;
                    case WeekRowType.DayRate:
                        DayControllers[dayOfWeek].DayRate = info.SourceValue;
                        break;
                    case WeekRowType.WorkStart:
                        DayControllers[dayOfWeek].WorkStart = info.SourceValue;
                        break;
                    case WeekRowType.WorkEnd:
                        DayControllers[dayOfWeek].WorkEnd = info.SourceValue;
                        break;
                    case WeekRowType.WorkBreak:
                        DayControllers[dayOfWeek].WorkBreak = info.SourceValue;
                        break;
                    case WeekRowType.WorkBreakNight:
                        DayControllers[dayOfWeek].WorkBreakNight = info.SourceValue;
                        break;
                    default:
                        throw new NotSupportedException("row type not supported");

                }

                // The converted day is used here, so a paste into index 0 raises ValueMonday and
                // not ValueSunday.
                Refresh(dayOfWeek);

            }

        }

        /// <summary>
        /// Days outside Monday to Sunday fall through with no notification raised.
        /// </summary>
        public void Refresh(DayOfWeek day)
        {
            // The switch covers all seven DayOfWeek values; a value cast from an integer outside 0
            // to 6 matches no case.
            switch (day)
            {
                case DayOfWeek.Monday:
                    RaisePropertyChanged("ValueMonday");
                    break;
                case DayOfWeek.Tuesday:
                    RaisePropertyChanged("ValueTuesday");
                    break;
                case DayOfWeek.Wednesday:
                    RaisePropertyChanged("ValueWednesday");
                    break;
                case DayOfWeek.Thursday:
                    RaisePropertyChanged("ValueThursday");
                    break;
                case DayOfWeek.Friday:
                    RaisePropertyChanged("ValueFriday");
                    break;
                case DayOfWeek.Saturday:
                    RaisePropertyChanged("ValueSaturday");
                    break;
                case DayOfWeek.Sunday:
                    RaisePropertyChanged("ValueSunday");
                    break;
            }

        }
    }
}
