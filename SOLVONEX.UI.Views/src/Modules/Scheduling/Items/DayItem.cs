/*
 * Models one calendar day column of the scheduling view. It holds the day's weekday text, ISO
 * calendar week, week label, day type and holiday information. Initialize fills the
 * object-independent values and marks Sundays and static holidays. RefreshForObject then
 * recomputes the day type and holiday for a chosen object's federal state and rebuilds the
 * tooltip. Mouse highlighting is exclusive across the parent's Days collection.
 */
#region Using Directives

using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Common.Views;
using Prism.Mvvm;
using System;
using System.Linq;

#endregion

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
	/// <seealso cref="BindableBase" />
	public class DayItem : BindableBase
	{
		#region Fields

		private DayType _dayType;
		private bool _isMouseHighlighted;
		private string _toolTip;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DayItem"/> class.
		/// </summary>
		/// <param name="day">The day.</param>
		/// <param name="displayColorToggle">if set to <c>true</c> [display color toggle].</param>
		/// <param name="parent">The parent.</param>
		public DayItem(DateTime day, bool displayColorToggle, SchedulingViewVM parent)
		{
			Parent = parent;
			DisplayColorToggle = displayColorToggle;
			Day = day;
			Initialize();
		}

		#endregion

		#region Further Properties

		public int CalendarWeek { get; private set; }
		public string CalendarWeekDisplay { get; set; }
		public FederalStates CurrentFederalState { get; private set; }
		public DateTime Day { get; }
		public string DayOfMonth { get; private set; }
		public DayOfWeek DayOfWeek { get; private set; }

		/// <summary>
		/// Gets the type of the day.
		/// </summary>
		/// <value>
		/// The type of the day.
		/// </value>
		public DayType DayType { get => _dayType; set { _dayType = value; RaisePropertyChanged(); } }
		public bool DisplayColorToggle { get; set; }
		public HolidayInformation HolidayInformation { get; private set; }
		public bool IsCalendarWeekEven { get; set; }

		public bool IsMouseHighlighted
		{
			get => _isMouseHighlighted;
			set
			{
				// Setting true clears the flag on every other day. Clearing does not loop, so
				// resetting others does not recurse beyond one level.
				_isMouseHighlighted = value;

				if (IsMouseHighlighted)
				{
					// Iterates a snapshot of the parent's Days collection.
					foreach (var day in Parent.Days.ToArray())
					{
						if (day != this && day.IsMouseHighlighted)
						{
							day.IsMouseHighlighted = false;
						}
					}
				}

				RaisePropertyChanged();
			}
		}

		public SchedulingViewVM Parent { get; set; }
		public string ShortDayOfWeek { get; private set; }
		public string ToolTip { get => _toolTip; set { _toolTip = value; RaisePropertyChanged(); } }

		#endregion

		#region Further Methods

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
			ShortDayOfWeek = Day.ToString("ddd");
			DayOfMonth = Day.Day.ToString();
			DayType = DayType.NormalDay;
			DayOfWeek = Day.DayOfWeek;
			CalendarWeek = Day.CalendarWeekISO();

			// The week number shows on Thursdays. It also shows on the 1st when that falls on
			// Friday to Sunday, and on the month's last day when that falls on Monday to
			// Wednesday, since those week fragments have no Thursday inside the month. For
			// example, a month starting on a Saturday labels the 1st.
			if (
				(
							   DayOfWeek == DayOfWeek.Thursday
							   || (
									  Day.Day == 1
									  && (
												 ((int)DayOfWeek > 4 || DayOfWeek == DayOfWeek.Sunday)))
							   || (Day.Day == System.Globalization.CultureInfo.CurrentUICulture.Calendar.GetDaysInMonth(Day.Year, Day.Month) && (int)DayOfWeek < 4 && DayOfWeek != DayOfWeek.Sunday)))
			{
				CalendarWeekDisplay = CalendarWeek.ToString();
			}
			else
			{
				CalendarWeekDisplay = string.Empty;
			}

			IsCalendarWeekEven = ((CalendarWeek % 2) == 0);

			if (Day.DayOfWeek == System.DayOfWeek.Sunday)
			{
				DayType = DayType.Sunday;
			}

			// Only the holiday information is set here, while DayType stays NormalDay or Sunday
			// until RefreshForObject computes it.
			if (HolidayCalculator.IsStaticHoliday(Day))
			{
				HolidayInformation = HolidayCalculator.GetStaticHolidayInformation(Day);
			}
		}

		/// <param name="objectItem">The object item.</param>
		public void RefreshForObject(ObjectItem objectItem)
		{
			// The object's own federal state is used, falling back to its parent's when unset.
			var currentFederalStateID = objectItem.Child.TY_COM_FederalStateID ?? objectItem.Parent.Child.TY_COM_FederalStateID;
			CurrentFederalState = objectItem.CurrentFederalState;
			// This replaces the Sunday default from Initialize with the type computed for the
			// object's state and ID.
			DayType = HolidayCalculator.GetDayType(Day, Parent.DataService.DataRepository, currentFederalStateID, objectItem.Child.C_ObjectID, out var holidayInformation, false);
			HolidayInformation = holidayInformation;
			RefreshToolTip();
		}

		private void RefreshToolTip()
		{
			var holidayNameStr = string.Empty;
			if (HolidayInformation != null)
			{
				// The holiday part names the holiday and its kind. It appends the federal state
				// only for public holidays when a state is set.
				holidayNameStr = $"({HolidayInformation.HolidayName} [{(DayType == DayType.PublicHoliday ? "gesetzlicher Feiertag" : "Festtag")}{((CurrentFederalState != FederalStates.None && DayType == DayType.PublicHoliday) ? " in " + CurrentFederalState : string.Empty)}])";
			}
			ToolTip = $"KW {CalendarWeek}: {Day.ToString("dddd, d. MMMM yyyy")} {holidayNameStr}";
		}

		#endregion
	}
}
