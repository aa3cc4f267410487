using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    /// <summary>
    /// Represents a row item containing a value for each day of the week.
    /// </summary>
    public class WeekRowItem : BindableBase
    {
        /// <summary>
        /// The value for Friday.
        /// </summary>
        public string ValueFriday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Monday.
        /// </summary>
        public string ValueMonday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Saturday.
        /// </summary>
        public string ValueSaturday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Sunday.
        /// </summary>
        public string ValueSunday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Thursday.
        /// </summary>
        public string ValueThursday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Tuesday.
        /// </summary>
        public string ValueTuesday
        {
            get;
            set;
        }

        /// <summary>
        /// The value for Wednesday.
        /// </summary>
        public string ValueWednesday
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the value for a specific day of the week.
        /// </summary>
        /// <param name="dayOfWeek">The day of the week.</param>
        /// <param name="value">The value to set.</param>
        public void SetValue(DayOfWeek dayOfWeek, string value)
        {
            // Every DayOfWeek member has a case, so each call writes exactly one of the seven
            // properties; a value outside the enum's defined range matches no case and leaves the
            // row unchanged.
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    // Each setter is a plain auto-property and raises no PropertyChanged, so a row
                    // already bound to a view will not refresh when SetValue is called; values are
                    // expected to be filled in before binding.
                    this.ValueMonday = value;
                    break;

                case DayOfWeek.Tuesday:
                    this.ValueTuesday = value;
                    break;

                case DayOfWeek.Wednesday:
                    this.ValueWednesday = value;
                    break;

                case DayOfWeek.Thursday:
                    this.ValueThursday = value;
                    break;

                case DayOfWeek.Friday:
                    this.ValueFriday = value;
                    break;

                case DayOfWeek.Saturday:
                    this.ValueSaturday = value;
                    break;

                case DayOfWeek.Sunday:
                    this.ValueSunday = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Represents the view model for the print page, containing data related to
    /// company information, schedules, and page details.
    /// </summary>
    public class PrintPageViewVM : BindableBase
    {
        /// <summary>
        /// Indicates whether schedule 1 is available (not null).
        /// </summary>
        public bool ShowSchedule1
        {
            get
            {
                // ShowSchedule1, ShowSchedule2 and ShowSchedule3 are computed on every read and
                // raise no change notification, so assigning Schedule1 later does not update a
                // bound visibility; the schedules must be set before the page is bound.
                return this.Schedule1 != null;
            }
        }

        /// <summary>
        /// Indicates whether schedule 2 is available (not null).
        /// </summary>
        public bool ShowSchedule2
        {
            get
            {
                return this.Schedule2 != null;
            }
        }

        /// <summary>
        /// Indicates whether schedule 3 is available (not null).
        /// </summary>
        public bool ShowSchedule3
        {
            get
            {
                return this.Schedule3 != null;
            }
        }


        /// <summary>
        /// Company name associated with the print page.
        /// </summary>
        public string CompanyName
        {
            get;
            set;
        }

        /// <summary>
        /// Company number for identification purposes.
        /// </summary>
        public int CompanyNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Cost unit related to the print page.
        /// </summary>
        public int CostUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Creation date and time of the print page.
        /// </summary>
        public string Created
        {
            get;
            set;
        }

        /// <summary>
        /// List of days represented in the schedule.
        /// </summary>
        public List<DayItem> Days
        {
            // Days has no initializer and stays null until assigned, so code that enumerates it
            // must assign a list first or check for null.
            get;
            set;
        }

        /// <summary>
        /// Federal state information for the schedule.
        /// </summary>
        public string FederalState
        {
            get;
            set;
        }

        /// <summary>
        /// Month of the schedule.
        /// </summary>
        public short Month
        {
            // Month is a short with no range check; any value, including zero or a negative
            // number, is stored as given.
            get;
            set;
        }

        /// <summary>
        /// Object name related to the print page.
        /// </summary>
        public string ObjectName
        {
            get;
            set;
        }

        /// <summary>
        /// Current page number.
        /// </summary>
        public int Page
        {
            // Page and TotalPages are stored independently with nothing enforcing that Page lies
            // between 1 and TotalPages; a caller that prints "page 2 of 3" must set both.
            get;
            set;
        }

        /// <summary>
        /// Schedule 1 details.
        /// </summary>
        public ZoneScheduleItem Schedule1
        {
            // An unset slot stays null, which makes the matching Show flag false, so a page with
            // two zones leaves Schedule3 null rather than assigning an empty item.
            get;
            set;
        }

        /// <summary>
        /// Schedule 2 details.
        /// </summary>
        public ZoneScheduleItem Schedule2
        {
            get;
            set;
        }

        /// <summary>
        /// Schedule 3 details.
        /// </summary>
        public ZoneScheduleItem Schedule3
        {
            get;
            set;
        }

        /// <summary>
        /// Total number of pages.
        /// </summary>
        public int TotalPages
        {
            get;
            set;
        }

        /// <summary>
        /// Version information of the print page data.
        /// </summary>
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Year of the schedule.
        /// </summary>
        public short Year
        {
            // Year is held as a short alongside Month and is not combined with it into a date, so
            // the pair is not validated as a real month.
            get;
            set;
        }

        public string Doi
        {
            get;
            set;
        }
    }
}
