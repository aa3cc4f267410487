/*
 * Models one day's row in a zone schedule grid. It mirrors the editable fields of an
 * S_DaySchedules record, stages edits through IEditableObject and writes them back to that record
 * in AcceptChanges. VT numbers typed into the reason cells are parsed by ResolveVt. For
 * HoursReason they are also mirrored as substitution detail items into the rows of the other zones
 * for the same day. CalculateBillingParts turns target hours, break settings, holiday status and
 * added hours into BillingPart entries split by wage type and by night windows. Holiday wage is
 * decided by inspecting neighbouring scheduled days, which can come from the previous or next
 * month's stored schedules. The row reaches shared state through Parent and Parent.Parent.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
	/// <summary>
	/// Row view model around one S_DaySchedules record. Child may be null until AssureChildExists
	/// creates it. Edits are staged in the row's own properties and written to Child only by
	/// AcceptChanges; RejectChanges reloads them from Child.
	/// </summary>
	public sealed class DayRowItem : ChildViewModel<ZoneScheduleViewVM, S_DaySchedules>, IEditableObject, IChangeTracking
	{
		/// <summary>
		/// Detail records queued for removal, keyed by their ID, so queuing the same detail twice
		/// overwrites the entry instead of adding a second one. They leave the data context and the
		/// month result only in AcceptChanges, and RejectChanges drops the queue.
		/// </summary>
		private readonly Dictionary<int, S_DayAdditionDetails> _toBeDeletedDetails = new Dictionary<int, S_DayAdditionDetails>();

		/// <summary>
		/// Date of the neighbouring scheduled day that caused the holiday wage to be denied.
		/// CheckIfPublicHolidayWageIsGranted sets it, and it is null when no neighbour denies.
		/// </summary>
		private DateTime? _dayBecauseHolidayIsNotGranted;

		/// <summary>
		/// Backing field for HighlightedSum. Reading FilteredSubstituteItems or SubstituteItems
		/// rewrites it as a side effect.
		/// </summary>
		private double? _highlightSum;

		private string _hoursPercentageDisplay;

		private string _hoursReason;
		private double? _hoursTarget;

		private string _hoursTargetDisplay;

		private bool _isCalculated;

		private bool _isHighlighted;

		private bool _isSelected;

		private bool _publicHolidayWageIsGranted;

		/// <summary>
		/// Backing field for RelatedSum. It is rewritten by the same two getters as HighlightedSum.
		/// </summary>
		private double? _relatedSum;

		private HoursRealDeviationItem _selectedHoursRealItem;

		private bool _showHours;

		private bool _showLimitedOrDischargedCrossOut;

		private string _substituteAdditionDisplay;

		private string _substituteReason;

		/// <summary>
		/// Matches the whole text: "VT", then one or more numbers, each optionally followed by a
		/// single letter and separated by "+" or ",". Group 1 holds the first number and group 3
		/// captures each later one. Example: "vt 12 + 7a" gives group 1 "12" and one group 3
		/// capture "7a". With IgnoreCase the letter may be lower case.
		/// </summary>
		public static readonly Regex VT_REGEX = new Regex(@"^VT\s*(\d+[A-Z]{0,1})(\s*[+,]\s*(\d+[A-Z]{0,1}))*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Day is assigned before Initialize so that it is already set for everything the initial
		/// load triggers.
		/// </summary>
		public DayRowItem(ZoneScheduleViewVM parent, S_DaySchedules child, DayItem day) : base(parent, child)
		{
			Day = day;
			Initialize();
		}

		public ObservableCollection<AdditionDetailItem> AdditionDetailItems { get; private set; }
		public DelegateCommand ApproveAllSelectedAllZonesCommand { get; private set; }
		public DelegateCommand ApproveAllSelectedCommand { get; private set; }
		public DelegateCommand ApproveCommand { get; private set; }
		public ObservableCollection<BillingPart> BillingParts { get; private set; }
		public int CalendarWeek => Day.CalendarWeek;
		/// <summary>
		/// Six flags indexed by grid column. ValidateDayRow writes only indexes 4 and 5.
		/// </summary>
		public bool[] CellHasWarning { get; set; }
		/// <summary>
		/// Warning texts that pair with CellHasWarning by the same column index. An empty string
		/// means no warning.
		/// </summary>
		public string[] CellWarnings { get; set; }
		/// <summary>
		/// Token of the logged-in user, read from the schedule view model. HasToBeApproved compares
		/// it with the last updater, and Approve() stamps it.
		/// </summary>
		public int CurrentUserID => Parent.Parent.CurrentUserToken;

		public string CustomHoursReason
		{
			get
			{
				return HoursReason;
			}
		}

		/// <summary>
		/// Builds reason text from substitution details that have a chosen substitute zone. The
		/// first one gets the prefix "VT ", later ones are joined with " + ", and hours and times
		/// are appended only when the hours are above zero. Example: zone "12" with 4h from 06:00
		/// to 10:00, then zone "7" without hours, gives "VT 12 (4h, 06:00 - 10:00) + 7". If no
		/// detail qualifies, the typed SubstituteReason is returned.
		/// </summary>
		public string CustomSubstituteReason
		{
			get
			{
				var s = string.Empty;

				var first = true;
				foreach (var item in AdditionDetailItems.Where(x => x.IsSubstitution && (x.SelectedSubstituteItem != null)))
				{
					if (first)
					{
						s = "VT ";
					}
					else
					{
						s += " + ";
					}
					// A failed parse leaves hours at 0, so an unreadable total only suppresses the
					// bracketed part; the zone number is still written.
					double.TryParse(item.HoursTotal, out var hours);
					s += item.SelectedSubstituteItem.ZoneNumber;
					if (hours > 0)
					{
						s += $" ({item.HoursTotal}h";
						if (!string.IsNullOrWhiteSpace(item.BeginTime) && !string.IsNullOrWhiteSpace(item.EndTime))
						{
							s += $", {item.BeginTime} - {item.EndTime}";
						}
						s += ")";
					}
					first = false;
				}

				if (!string.IsNullOrWhiteSpace(s))
				{
					return s;
				}
				else
				{
					return SubstituteReason;
				}
			}
		}

		/// <summary>
		/// Joins each non-substitution detail with " | ". Each detail adds its craft short name,
		/// then its hours with "h" when above zero, then its time span in brackets. Example: craft
		/// "ABC" with 3h from 08:00 to 11:00, then a detail with 2h and no craft, gives "ABC 3h
		/// (08:00 - 11:00) | 2h".
		/// </summary>
		public string CustomWorkTimeDisplay
		{
			get
			{
				var s = string.Empty;

				foreach (var item in AdditionDetailItems.Where(x => !x.IsSubstitution))
				{
					if (!string.IsNullOrWhiteSpace(s))
					{
						s += " | ";
					}
					var hasCraftType = item.SelectedCraftType != null;
					if (hasCraftType)
					{
						s += item.SelectedCraftType.ShortName;
					}
					if (!string.IsNullOrWhiteSpace(item.HoursTotal) && double.TryParse(item.HoursTotal, out var hours) && hours > 0)
					{
						s += $"{(hasCraftType ? " " : "")}{item.HoursTotal}h";
					}
					if (!string.IsNullOrWhiteSpace(item.BeginTime) && !string.IsNullOrWhiteSpace(item.EndTime))
					{
						s += $" ({item.BeginTime} - {item.EndTime})";
					}
				}

				return s;
			}
		}

		/// <summary>
		/// Falls back to the full ToolTip (created, updated and approved information) when there is
		/// no work time detail to show.
		/// </summary>
		public string CustomWorkTimeToolTip
		{
			get
			{
				var s = CustomWorkTimeDisplay;

				if (!string.IsNullOrWhiteSpace(s))
				{
					return s;
				}
				else
				{
					return ToolTip;
				}
			}
		}

		public DayItem Day { get; }

		public DateTime? DayBecauseHolidayIsNotGranted
		{
			get
			{
				return _dayBecauseHolidayIsNotGranted;
			}

			set
			{
				_dayBecauseHolidayIsNotGranted = value;
				RaisePropertyChanged(nameof(DayBecauseHolidayIsNotGranted));
			}
		}

		public DayOfWeek DayOfWeek => Day.DayOfWeek;

		public List<DayRowItem> DayRowsToSyncDetailItems { get; set; }

		/// <summary>
		/// Set by GetAdditionBillingParts: true only when the jumper branch booked the added hours
		/// as one flat part and returned early, otherwise reset to false.
		/// </summary>
		public bool DoNotCountAdditionDetailItems { get; set; }

		/// <summary>
		/// Lists same-day rows connected to this row in two passes. The first pass uses the source
		/// zones of this row's substitution details; the second uses VT numbers parsed from
		/// SubstituteReason. Each source row is added highlighted and its HoursTarget is added to
		/// HighlightedSum. Other rows pointing at the same source are added as related and their
		/// SubstituteAddition is added to RelatedSum. Reading this property therefore also updates
		/// both sums and raises their notifications.
		/// </summary>
		public List<SubstituteItem> FilteredSubstituteItems
		{
			get
			{
				var s = new List<SubstituteItem>();
				var addedVTs = new HashSet<string>();

				var moreAdditionAsked = 0d;
				var moreAdditionGiven = 0d;

				if (AdditionDetailItems.Any(x => x.IsSubstitution && (x.SelectedSubstituteItem != null)))
				{
					// All zones' rows for the same calendar day, including this row itself. Only
					// the later filters exclude it.
					var otherItems = Parent.Parent.ZoneSchedules.SelectMany(x => x.DayRows).Where(x => (x.Day == Day)).ToList();

					var zoneIDs = AdditionDetailItems.Where(x => x.IsSubstitution && (x.SelectedSubstituteItem != null))
						.Select(x => x.SelectedSubstituteItem.S_ZoneScheduleID)
						.Distinct()
						.ToArray();

					for (var i = 0; i < zoneIDs.Length; i++)
					{
						var vtSourceZone = zoneIDs[i];

						var firstItem = otherItems.FirstOrDefault(x => (x.Parent.ZoneSchedule.S_ZoneScheduleID == vtSourceZone));
						if (firstItem != null)
						{
							s.Add(new SubstituteItem(firstItem) { IsHighlighted = true });
							if (firstItem.HoursTarget.HasValue)
							{
								moreAdditionGiven += firstItem.HoursTarget.Value;
							}
							// Zone numbers already placed in the list. A row reached from a second
							// source zone is not added again as related.
							addedVTs.Add(firstItem.Parent.Child.Number);

							// A related row is one that is not this row, is not already listed,
							// and has a substitution detail pointing at the same source zone.
							foreach (var otherItem in otherItems.Where(x =>
								(x != this)
								&& !addedVTs.Contains(x.Parent.Child.Number)
								&& x.AdditionDetailItems.Any(y => y.IsSubstitution && y.SelectedSubstituteItem?.S_ZoneScheduleID == vtSourceZone)))
							{
								s.Add(new SubstituteItem(otherItem) { IsHighlighted = false, IsRelated = true });
								if (otherItem.SubstituteAddition.HasValue)
								{
									moreAdditionAsked += otherItem.SubstituteAddition.Value;
								}
								addedVTs.Add(otherItem.Parent.Child.Number);
							}
						}
					}
				}

				// hier nur Vts render (andere Optionen werden ignoriert)
				if (!string.IsNullOrWhiteSpace(SubstituteReason))
				{
					var otherItems = Parent.Parent.ZoneSchedules.SelectMany(x => x.DayRows).Where(x => (x.Day == Day)).ToList();

					// ResolveVt returns an empty set for text that does not start with VT, so
					// other reasons add nothing in this pass.
					var vts = ResolveVt(SubstituteReason);
					if (vts != null && vts.Any())
					{
						foreach (var vtSource in vts)
						{
							var firstItem = otherItems.FirstOrDefault(x => (x.Parent.Child.Number == vtSource));
							if (firstItem != null)
							{
								s.Add(new SubstituteItem(firstItem) { IsHighlighted = true });
								if (firstItem.HoursTarget.HasValue)
								{
									moreAdditionGiven += firstItem.HoursTarget.Value;
								}
								addedVTs.Add(vtSource);

								foreach (var otherItem in otherItems.Where(x =>
									(x != this)
									&& !addedVTs.Contains(x.Parent.Child.Number)
									&& ResolveVt(x.SubstituteReason).Contains(vtSource)))
								{
									s.Add(new SubstituteItem(otherItem) { IsHighlighted = false, IsRelated = true });
									if (otherItem.SubstituteAddition.HasValue)
									{
										moreAdditionAsked += otherItem.SubstituteAddition.Value;
									}
									addedVTs.Add(otherItem.Parent.Child.Number);
								}
							}
						}
					}
				}

				// A zero total becomes null, so bound cells show nothing instead of 0.
				if (Math.Abs(moreAdditionAsked) > 0)
				{
					RelatedSum = moreAdditionAsked;
				}
				else
				{
					RelatedSum = null;
				}

				if (Math.Abs(moreAdditionGiven) > 0)
				{
					HighlightedSum = moreAdditionGiven;
				}
				else
				{
					HighlightedSum = null;
				}

				return s;
			}
		}

		public DayType DayType => Day.DayType;

		public bool HasHoursTarget
		{
			get { return HoursTarget.HasValue; }
		}

		/// <summary>
		/// True only when a Child exists and the user may approve. It is true if the last update
		/// was made by another user and either no approval exists or the update is at least one
		/// second newer than the approval. Example: updated 10:00:05, approved 10:00:04 gives a
		/// difference of 1s, so true; a difference under one second counts as approved. In every
		/// other case the answer comes from the detail items.
		/// </summary>
		public bool HasToBeApproved
		{
			get
			{
				if ((Child != null) && Parent.Parent.CanApprove())
				{
					if (Child.H_LastUpdate.HasValue && (Child.H_LastUpdateTokenID.HasValue && (Child.H_LastUpdateTokenID != CurrentUserID)))
					{
						if (!Child.H_ApprovalDate.HasValue ||
							((Child.H_LastUpdate.Value - Child.H_ApprovalDate.Value).TotalSeconds >= 1))
						{
							return true;
						}
					}
					return AdditionDetailItems.Any(x => x.HasToBeApproved);
				}
				return false;
			}
		}

		public bool HasUserAdministrativeAccess => Parent.Parent.StatusService.HasUserAdministrativeAccess;

		public double? HighlightedSum
		{
			get
			{
				return _highlightSum;
			}

			set
			{
				_highlightSum = value;
				RaisePropertyChanged(nameof(HighlightedSum));
			}
		}

		/// <summary>
		/// With ShowHours, an empty display text falls back to the formatted numeric HoursTarget.
		/// Without ShowHours the display text is returned as it is, even when null.
		/// </summary>
		public string HoursDisplay
		{
			get
			{
				if (ShowHours)
				{
					if (string.IsNullOrWhiteSpace(HoursTargetDisplay))
					{
						return PrimitiveConversions.GetStringFromDouble(HoursTarget);
					}
					else
					{
						return HoursTargetDisplay;
					}
				}
				else
				{
					return HoursTargetDisplay;
				}
			}
		}

		public string HoursPercentageDisplay
		{
			get
			{
				return _hoursPercentageDisplay;
			}

			set
			{
				_hoursPercentageDisplay = value;
				RaisePropertyChanged(nameof(HoursPercentageDisplay));
			}
		}

		public string HoursReason
		{
			get
			{
				return _hoursReason;
			}

			// The handler runs before the notification, because it may normalise _hoursReason and
			// update other zones' rows first.
			set
			{
				_hoursReason = value;
				OnHoursReasonChanged();
				RaisePropertyChanged(nameof(HoursReason));
			}
		}

		public double? HoursTarget
		{
			get
			{
				return _hoursTarget;
			}

			// HoursDisplay and HasHoursTarget are derived from this value, so their notifications
			// are raised here as well.
			set
			{
				_hoursTarget = value;
				OnHoursTargetChanged();
				RaisePropertyChanged(nameof(HoursTarget));
				RaisePropertyChanged(nameof(HoursDisplay));
				RaisePropertyChanged(nameof(HasHoursTarget));
			}
		}

		public string HoursTargetDisplay
		{
			get
			{
				return _hoursTargetDisplay;
			}

			set
			{
				_hoursTargetDisplay = value;
				RaisePropertyChanged(nameof(HoursTargetDisplay));
				RaisePropertyChanged(nameof(HoursDisplay));
			}
		}

		public bool IsCalculated
		{
			get
			{
				return _isCalculated;
			}

			set
			{
				_isCalculated = value;
				RaisePropertyChanged(nameof(IsCalculated));
			}
		}

		public bool IsCalendarWeekEven => Day.IsCalendarWeekEven;

		/// <summary>
		/// Compares only the four fields captured by CurrentEditableValues (deviation ID,
		/// HoursReason, SubstituteAddition, SubstituteReason) against the snapshot from BeginEdit
		/// or PopulateValue. It is false when no snapshot exists. object.Equals is used for the
		/// nullable double.
		/// </summary>
		public bool IsChanged
		{
			get
			{
				if (ValuesBeforeEdit != null)
				{
					return ((ValuesBeforeEdit.TY_S_HoursRealDeviationID != TY_S_HoursRealDeviationID) ||
					   (ValuesBeforeEdit.HoursReason != HoursReason) ||
					   (!object.Equals(ValuesBeforeEdit.SubstituteAddition, SubstituteAddition)) ||
					   (ValuesBeforeEdit.SubstituteReason != SubstituteReason));
				}
				return false;
			}
		}

		public bool IsHighlighted
		{
			get
			{
				return _isHighlighted;
			}

			set
			{
				_isHighlighted = value;
				RaisePropertyChanged(nameof(IsHighlighted));
			}
		}

		public bool IsInEdit { get; set; }

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// True when the day lies strictly after the limitation date or the discharge date; both
		/// compare date parts only. The limitation or discharge day itself still counts as active.
		/// </summary>
		public bool IsLimitedOrDischarged
		{
			get
			{
				bool b;

				if (Parent.ZoneScheduleSettings.LimitationDate.HasValue && Day.Day > Parent.ZoneScheduleSettings.LimitationDate.Value.Date)
				{
					b = true;
				}
				else
				if (Parent.ZoneScheduleSettings.DischargeDate.HasValue && (Day.Day > Parent.ZoneScheduleSettings.DischargeDate.Value.Date))
				{
					b = true;
				}
				else
				{
					b = false;
				}

				return b;
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}

			set
			{
				_isSelected = value;
				RaisePropertyChanged(nameof(IsSelected));
			}
		}

		/// <summary>
		/// Deviation choices shared by all rows through the schedule view model. RejectChanges and
		/// SetColumn select from them.
		/// </summary>
		public ObservableCollection<HoursRealDeviationItem> HoursRealItems => Parent.Parent.HoursRealItems;

		public bool PublicHolidayWageIsGranted
		{
			get
			{
				return _publicHolidayWageIsGranted;
			}

			set
			{
				_publicHolidayWageIsGranted = value;
				RaisePropertyChanged(nameof(PublicHolidayWageIsGranted));
			}
		}

		public double? RelatedSum
		{
			get
			{
				return _relatedSum;
			}

			set
			{
				_relatedSum = value;
				RaisePropertyChanged(nameof(RelatedSum));
			}
		}

		public bool RequireChild { get; set; }

		public HoursRealDeviationItem SelectedHoursRealItem
		{
			get
			{
				return _selectedHoursRealItem;
			}

			set
			{
				_selectedHoursRealItem = value;
				OnSelectedHoursRealItemChanged();

				RaisePropertyChanged(nameof(SelectedHoursRealItem));
			}
		}

		public bool ShowHours
		{
			get
			{
				return _showHours;
			}

			set
			{
				_showHours = value;
				RaisePropertyChanged(nameof(ShowHours));
			}
		}

		public bool ShowLimitedOrDischargedCrossOut
		{
			get
			{
				return _showLimitedOrDischargedCrossOut;
			}

			// The notification is skipped when the value is unchanged.
			set
			{
				if (value == _showLimitedOrDischargedCrossOut)
				{
					return;
				}

				_showLimitedOrDischargedCrossOut = value;
				RaisePropertyChanged(nameof(ShowLimitedOrDischargedCrossOut));
			}
		}

		/// <summary>
		/// Numeric counterpart of SubstituteAdditionDisplay, set by
		/// OnSubstituteAdditionDisplayChanged. Assigning it directly neither updates the display
		/// text nor raises a notification.
		/// </summary>
		public double? SubstituteAddition { get; set; }

		public string SubstituteAdditionDisplay
		{
			get
			{
				return _substituteAdditionDisplay;
			}

			set
			{
				_substituteAdditionDisplay = value;
				OnSubstituteAdditionDisplayChanged();
				RaisePropertyChanged(nameof(SubstituteAdditionDisplay));
			}
		}

		/// <summary>
		/// Lists every row of the same day, each wrapped as a SubstituteItem. Rows named in
		/// HoursReason are highlighted and their SubstituteAddition is added to HighlightedSum.
		/// Rows reached through the transitive walk in FindRelatedVTsRecursive are related and are
		/// added to RelatedSum; all others stay plain. This row itself always falls into the plain
		/// branch. Unlike FilteredSubstituteItems, the highlighted sum here uses
		/// SubstituteAddition, not HoursTarget.
		/// </summary>
		public List<SubstituteItem> SubstituteItems
		{
			get
			{
				var s = new List<SubstituteItem>();

				var vts = ResolveVt(HoursReason);
				var addedVTs = new HashSet<string>();
				var moreAdditionAsked = 0d;
				var moreAdditionGiven = 0d;
				var otherItems = Parent.Parent.ZoneSchedules.SelectMany(x => x.DayRows).Where(x => (x.Day == Day)).ToList();
				foreach (var currentVt in vts)
				{
					var firstRelatedRowItem = otherItems.FirstOrDefault(x => (x.Parent.Child.Number == currentVt));
					// The lookup returns null when no zone has that number, and the walk then does
					// nothing for it.
					FindRelatedVTsRecursive(vts, addedVTs, firstRelatedRowItem, otherItems);
				}

				// Entries are added in the order of otherItems; highlighted, related and plain
				// rows are not sorted apart.
				foreach (var rowItem in otherItems)
				{
					if (vts.Contains(rowItem.Parent.Child.Number) && (rowItem != this))
					{
						// zeige Zeilen die in eigener vt grund als verknüpft steht an erste Stelle in der Vt-Liste
						s.Add(new SubstituteItem(rowItem) { IsHighlighted = true });
						if (rowItem.SubstituteAddition.HasValue)
						{
							moreAdditionGiven += rowItem.SubstituteAddition.Value;
						}
					}
					else
					if (addedVTs.Contains(rowItem.Parent.Child.Number) && (rowItem != this))
					{
						// zeige Zeilen die verknüpft sind nach den aufgzählten VTs
						s.Add(new SubstituteItem(rowItem) { IsRelated = true });
						if (rowItem.SubstituteAddition.HasValue)
						{
							moreAdditionAsked += rowItem.SubstituteAddition.Value;
						}
					}
					else
					{
						// übrige Zeilen
						s.Add(new SubstituteItem(rowItem));
					}
				}

				if (Math.Abs(moreAdditionAsked) > 0)
				{
					RelatedSum = moreAdditionAsked;
				}
				else
				{
					RelatedSum = null;
				}

				if (Math.Abs(moreAdditionGiven) > 0)
				{
					HighlightedSum = moreAdditionGiven;
				}
				else
				{
					HighlightedSum = null;
				}

				return s;
			}
		}

		public string SubstituteReason
		{
			get
			{
				return _substituteReason;
			}

			// The handler may replace a blank value with null and update highlight and validation
			// before the notification is raised.
			set
			{
				_substituteReason = value;
				OnSubstituteReasonChanged();
				RaisePropertyChanged(nameof(SubstituteReason));
			}
		}

		public string VtSearch { get; set; }

		/// <summary>
		/// When no SubstituteReason is typed, the text is built from the details: "reason | work
		/// time" when both exist, otherwise whichever exists. When both are blank as well, it falls
		/// through and returns SubstituteReason unchanged (null or blank).
		/// </summary>
		public string SubstituteReasonPrint
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SubstituteReason))
				{
					var detailDisplay = CustomWorkTimeDisplay;

					var detailsReason = CustomSubstituteReason;

					if (!string.IsNullOrWhiteSpace(detailDisplay) && !string.IsNullOrWhiteSpace(detailsReason))
					{
						return detailsReason + " | " + detailDisplay;
					}
					else
					if (string.IsNullOrWhiteSpace(detailDisplay) && !string.IsNullOrWhiteSpace(detailsReason))
					{
						return detailsReason;
					}
					else
					if (!string.IsNullOrWhiteSpace(detailDisplay) && string.IsNullOrWhiteSpace(detailsReason))
					{
						return detailDisplay;
					}
				}

				return SubstituteReason;
			}
		}

		/// <summary>
		/// For users without write access, a VT block is appended that lists the highlighted rows
		/// of SubstituteItems. SubstituteItems is read before HighlightedSum is formatted, so the
		/// sum in the header belongs to the same list.
		/// </summary>
		public string ToolTip
		{
			get
			{
				var s = string.Empty;

				if (!Parent.Parent.HasUserWriteAccess)
				{
					var highlightedRows = SubstituteItems.Where(x => x.IsHighlighted).ToList();

					s = highlightedRows.Any() ? "\r\nVT Reviere (Summe Zusatz: " + HighlightedSum.ToString() + "):\r\n" : "";
					foreach (var highlightedRow in highlightedRows)
					{
						s += $"{highlightedRow.DisplayName}   Zusatz: {highlightedRow.SubstituteAddition}   Grund: {highlightedRow.SubstituteReason}\r\n";
					}
				}

				// Shown when no S_DaySchedules record exists yet.
				var hoverInfo = "noch nicht bearbeitet";

				if (Child != null)
				{
					var tokenCreated = TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);
					var tokenUpdate = TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated);
					var tokenApproval = TokenHelper.GetTokenString(Child.H_ApprovalDate, Child.H_ApprovalTokenID, TokenType.Approved);
					hoverInfo = $"{tokenCreated}\r\n{tokenUpdate}\r\n{tokenApproval}";
				}

				if (string.IsNullOrWhiteSpace(s))
				{
					return hoverInfo;
				}
				else
				{
					return hoverInfo + "\r\n" + s;
				}
			}
		}

		public short? TY_S_HoursRealDeviationID { get; set; }

		/// <summary>
		/// Snapshot taken by BeginEdit or PopulateValue, used by IsChanged. AcceptChanges clears
		/// it.
		/// </summary>
		private S_DaySchedules ValuesBeforeEdit { get; set; }

		public string WorkZoneNumber => Parent.Child.Number;

		/// <summary>
		/// Clears the snapshot and, when RequireChild is set, creates Child first. Then it copies
		/// only the fields that differ, accepts the details, removes queued details, stamps update
		/// time and user, and refreshes approval state.
		/// </summary>
		public void AcceptChanges()
		{
			ValuesBeforeEdit = null;

			if (RequireChild && Child == null)
			{
				AssureChildExists();
			}

			// HasChanges compares against Child, so nothing is written or stamped when all values
			// already match.
			if (HasChanges())
			{
				if (!object.Equals(Child.HoursTarget, HoursTarget))
				{
					Child.HoursTarget = HoursTarget;
				}
				if (Child.HoursTargetDisplay != HoursTargetDisplay)
				{
					Child.HoursTargetDisplay = HoursTargetDisplay;
				}
				if (Child.TY_S_HoursRealDeviationID != TY_S_HoursRealDeviationID)
				{
					Child.TY_S_HoursRealDeviationID = TY_S_HoursRealDeviationID;
				}
				if (Child.HoursReason != HoursReason)
				{
					Child.HoursReason = HoursReason;
				}
				if (Child.HoursPercentageDisplay != HoursPercentageDisplay)
				{
					Child.HoursPercentageDisplay = HoursPercentageDisplay;
				}
				if (!object.Equals(Child.SubstituteAddition, SubstituteAddition))
				{
					Child.SubstituteAddition = SubstituteAddition;
				}
				if (Child.SubstituteReason != SubstituteReason)
				{
					Child.SubstituteReason = SubstituteReason;
				}
				foreach (var addition in AdditionDetailItems)
				{
					addition.AcceptChanges();
				}
				// Each queued detail is removed from the data context and from the in-memory month
				// result, so later lookups in MonthScheduleResult no longer find it.
				foreach (var child in _toBeDeletedDetails.Values)
				{
					Parent.Parent.DataService.Context.S_DayAdditionDetails.Remove(child);
					Parent.Parent.MonthScheduleResult.S_DayAdditionDetails.Remove(child);
				}
				_toBeDeletedDetails.Clear();

				// HasToBeApproved compares this local time against H_ApprovalDate.
				Child.H_LastUpdate = DateTime.Now;
				Child.H_LastUpdateTokenID = Parent.Parent.CurrentUserToken;

				RaisePropertyChanged(nameof(ToolTip));
				RaisePropertyChanged(nameof(HasToBeApproved));
				ApproveCommand.RaiseCanExecuteChanged();
			}
		}

		public void Approve()
		{
			Approve(DateTime.Now, CurrentUserID);
		}

		/// <summary>
		/// Stamps approver and time on Child and on every detail that still needs approval. It does
		/// nothing without a Child. H_LastUpdate is left untouched, so an approval time at or after
		/// the last update makes HasToBeApproved false.
		/// </summary>
		public void Approve(DateTime approvalTime, int approvalToken)
		{
			if (Child != null)
			{
				Child.H_ApprovalTokenID = approvalToken;
				Child.H_ApprovalDate = approvalTime;

				foreach (var addition in AdditionDetailItems)
				{
					if (addition.HasToBeApproved)
					{
						addition.Approve(approvalTime, approvalToken);
					}
				}

				RaisePropertyChanged(nameof(ToolTip));
				RaisePropertyChanged(nameof(HasToBeApproved));
				ApproveCommand.RaiseCanExecuteChanged();
			}
		}

		private void ApproveAllSelected()
		{
			Parent.ApproveAllSelected();
		}

		private void ApproveAllSelectedAllZones()
		{
			Parent.Parent.ApproveAllSelectedAllZones(Parent);
		}

		/// <summary>
		/// Creates a record only after initialization and only when none exists. It is added both
		/// to the data context and to the month result so that it is stored and later lookups see
		/// it. Day receives the day-of-month number and Date the full date.
		/// </summary>
		public void AssureChildExists()
		{
			if (IsInitialized && Child == null)
			{
				Child = new S_DaySchedules
				{
					S_ZoneSchedule = Parent.ZoneSchedule,
					Date = Day.Day,
					Day = Day.Day.Day,
					H_Created = DateTime.Now,
					H_CreatedTokenID = Parent.Parent.CurrentUserToken
				};

				Parent.Parent.DataService.Context.S_DaySchedules.Add(Child);
				Parent.Parent.MonthScheduleResult.S_DaySchedules.Add(Child);
			}
		}

		/// <summary>
		/// Takes the snapshot for IsChanged. The day header is highlighted only when this is the
		/// single row of the zone in edit.
		/// </summary>
		public void BeginEdit()
		{
			IsInEdit = true;

			ValuesBeforeEdit = CurrentEditableValues();

			if (!Day.IsMouseHighlighted)
			{
				if (Parent.DayRows.Count(x => x.IsInEdit) == 1)
				{
					Day.IsMouseHighlighted = true;
				}
			}
		}

		/// <summary>
		/// Rebuilds BillingParts from scratch. On a public holiday it first decides the holiday
		/// wage and forces a flat booking unless the selected deviation has the HolidayProductive
		/// wage type. With target hours, it either splits the weekday's work window into timed
		/// parts and deducts breaks, or books one flat part. It then assigns wage types per part,
		/// appends parts for added hours and rounds everything to two decimals.
		/// </summary>
		public void CalculateBillingParts()
		{
			var day = Day.Day;
			var billingWageType = WageType.HolidayUnproductive;

			// Weekday settings of this row's zone, indexed by the day of week.
			var wc = Parent.ZoneScheduleSettings.DayControllers[DayOfWeek];
			var cObjectID = Parent.Parent.SelectedObject.Child.C_ObjectID;
			var federalStateId = Parent.Parent.SelectedObject.CurrentFederalStateID;

			BillingParts.Clear();

			var forceUnproductive = false;
			if (DayType == DayType.PublicHoliday)
			{
				// On other days billingWageType stays HolidayUnproductive, which sends every part
				// through the general wage rules further down.
				billingWageType = CheckIfPublicHolidayWageIsGranted();

				if ((SelectedHoursRealItem == null) ||
					(SelectedHoursRealItem.Child.TY_S_WageTypeID != (short)WageType.HolidayProductive))
				{
					forceUnproductive = true;
				}
			}

			if (HoursTarget.HasValue)
			{
				if (string.IsNullOrWhiteSpace(wc.ManualAdvice) && !forceUnproductive)
				{
					var sWorkTimeFrom = PrimitiveConversions.Get24HTimeSpanFromString(wc.WorkStart);
					var sWorkTimeTo = PrimitiveConversions.Get24HTimeSpanFromString(wc.WorkEnd);

					BillingParts.AddRange(GetBillingParts(day, sWorkTimeFrom, sWorkTimeTo, false));

					// Ausbuchung der Pause von den Arbeitszeiten durch gefangen setzen
					var workBreakSearch = PrimitiveConversions.GetDoubleFromString(wc.WorkBreak);
					if (workBreakSearch != null)
					{
						var workBreakSum = workBreakSearch.Value;

						// The day break is taken from non-night parts in order until it is used
						// up. Example: break 0.5 and parts of 0.4h and 3.0h. The first part
						// becomes 0h with 0.4 break, the second 2.9h with 0.1 break.
						foreach (var otherItem in BillingParts.Where(x => !x.IsOverNight))
						{
							otherItem.HoursBreakIncluded += Math.Min(workBreakSum, otherItem.Hours);
							otherItem.Hours -= otherItem.HoursBreakIncluded;
							workBreakSum -= otherItem.HoursBreakIncluded;

							if (workBreakSum <= 0)
							{
								break;
							}
						}
					}
					// The night break is deducted the same way, but only from night parts.
					var workBreakNightSearch = PrimitiveConversions.GetDoubleFromString(wc.WorkBreakNight);
					if (workBreakNightSearch != null)
					{
						var workBreakSum = workBreakNightSearch.Value;

						foreach (var otherItem in BillingParts.Where(x => x.IsOverNight))
						{
							otherItem.HoursBreakIncluded += Math.Min(workBreakSum, otherItem.Hours);
							otherItem.Hours -= otherItem.HoursBreakIncluded;
							workBreakSum -= otherItem.HoursBreakIncluded;

							if (workBreakSum <= 0)
							{
								break;
							}
						}
					}
				}
				else
				{
					// es wird etwas manuelles gebucht
					var flatBilling = new BillingPart
					{
						RelatedDay = day,
						Hours = HoursTarget.Value,
						IsAdditional = false,
						IsTimeIndeterminate = true,
						IsOverNight = false,
						DayType = DayType,
					};
					BillingParts.Add(flatBilling);
				}
			}

			foreach (var billing in BillingParts)
			{
				var addWageType = true;
				// The day type is worked out again for each part, because a part after midnight
				// lies on the next date and can differ in holiday status.
				billing.DayType = HolidayCalculator.GetDayType(billing.RelatedDay, Parent.Parent.DataService.DataRepository, federalStateId, cObjectID, out var _, true);
				var isNotPublicHolidayAnymore = (billing.DayType != DayType.PublicHoliday);

				// A selected deviation decides the wage type. HolidayProductive applies only while
				// the part's own date is still a holiday; otherwise the general rules below apply.
				// Any other wage type is set directly. A deviation without a wage type also falls
				// back to the general rules.
				if (SelectedHoursRealItem != null)
				{
					addWageType = false;
					if (SelectedHoursRealItem.Child.TY_S_WageTypeID != null)
					{
						if (SelectedHoursRealItem.Child.TY_S_WageTypeID == (int)WageType.HolidayProductive)
						{
							if (isNotPublicHolidayAnymore)
							{
								addWageType = true;
							}
							else
							{
								billing.WageType = WageType.HolidayProductive;
							}
						}
						else
						{
							billing.WageType = (WageType)SelectedHoursRealItem.Child.TY_S_WageTypeID.Value;
						}
					}
					else
					{
						addWageType = true;
					}
				}
				// The general rules apply only while the holiday wage is granted. Otherwise every
				// part takes the wage type from the neighbouring day's deviation.
				if (billingWageType == WageType.HolidayUnproductive)
				{
					if (addWageType)
					{
						// A part on a holiday gets HolidayUnproductive when the row's own day is
						// the holiday, and HolidayProductive when only the part after midnight
						// falls on one. Otherwise the order is Sunday, then night, then
						// productive.
						if (!isNotPublicHolidayAnymore)
						{
							var wageType = WageType.HolidayUnproductive;
							if (DayType != DayType.PublicHoliday)
							{
								wageType = WageType.HolidayProductive;
							}
							billing.WageType = wageType;
						}
						else
						if (billing.RelatedDay.DayOfWeek == DayOfWeek.Sunday)
						{
							billing.WageType = WageType.SundayAddition;
						}
						else
						if (billing.IsOverNight)
						{
							billing.WageType = WageType.NightAddition;
						}
						else
						{
							billing.WageType = WageType.Productive;
						}
					}
				}
				else
				{
					billing.WageType = billingWageType;
				}
			}

			if (SubstituteAddition.HasValue)
			{
				// Parts for added hours are appended after the loop above, so they keep the wage
				// types GetAdditionBillingParts gives them.
				BillingParts.AddRange(GetAdditionBillingParts(day, federalStateId, cObjectID));
			}

			foreach (var part in BillingParts)
			{
				// Rounds half away from zero, e.g. 1.125 becomes 1.13.
				part.Hours = Math.Round(part.Hours, 2, MidpointRounding.AwayFromZero);
				part.HoursBreakIncluded = Math.Round(part.HoursBreakIncluded, 2, MidpointRounding.AwayFromZero);
				// In new tax mode, a taxed night part lying between 00:00 and 04:00 loses its tax
				// flag when the row also has a night part starting at 22:00 or later, i.e. when
				// the night work runs across midnight.
				if (Parent.IsNewTaxMode && part.IsOverNight && part.IsNightAdditionWithTax)
				{
					// Ausnahme von steuerfreier Regelung: Zeitgutschrift am Ende der Mehrarbeit 04:00 Uhr Mo - Fr
					if (part.TimeFrom.HasValue && part.TimeTo.HasValue && part.TimeFrom.Value.TimeOfDay >= TimeSpan.Zero && part.TimeFrom.Value.TimeOfDay <= TimeSpan.FromHours(4).Add(TimeSpan.FromMinutes(-1))
						&& part.TimeTo.Value.TimeOfDay <= TimeSpan.FromHours(4) && BillingParts.Any(x => (x != part) && x.IsOverNight && x.TimeFrom.HasValue && x.TimeTo.HasValue && x.TimeFrom.Value.TimeOfDay >= TimeSpan.FromHours(22)))
					{
						part.IsNightAdditionWithTax = false;
					}
				}
			}
		}

		/// <summary>
		/// Relation zu anderen VTs mit Grund "VT {Nummer}"
		/// </summary>
		/// <param name="currentVTs">Alle bereits zugeordneten VTs</param>
		/// <param name="relatedVTs">Alle gefundenen VTs</param>
		/// <param name="relatedRowItem">mögliche Relation zu einem DayRowItem</param>
		/// <param name="rowItemsForDay">Alle DayRowItems für ein Tag zu durchsuchen</param>
		private void FindRelatedVTsRecursive(HashSet<string> currentVTs, HashSet<string> relatedVTs, DayRowItem relatedRowItem, List<DayRowItem> rowItemsForDay)
		{
			if ((relatedRowItem != null) && (relatedRowItem != this))
			{
				var relatedReasonVts = ResolveVt(relatedRowItem.SubstituteReason);
				foreach (var relatedReasonVt in relatedReasonVts)
				{
					if (!currentVTs.Contains(relatedReasonVt) && !relatedVTs.Contains(relatedReasonVt))
					{
						// VT wurde noch nicht angezeigt

						relatedVTs.Add(relatedReasonVt);

						var rowItem = rowItemsForDay.FirstOrDefault(x => (x.Parent.Child.Number == relatedReasonVt));
						FindRelatedVTsRecursive(currentVTs, relatedVTs, rowItem, rowItemsForDay);
					}
				}
			}
		}

		/// <summary>
		/// Turns SubstituteAddition into billing parts. A non-negative value goes, in this order,
		/// to the jumper flat booking, to the time details with hours, or to the split over the VT
		/// zones' planned hours. A negative value with target hours becomes one or two deduction
		/// parts. A negative value without target hours, or no value at all, returns an empty list.
		/// </summary>
		private List<BillingPart> GetAdditionBillingParts(DateTime today, short federalStateId, int cObjectID)
		{
			var parts = new List<BillingPart>();
			DoNotCountAdditionDetailItems = false;

			if (SubstituteAddition.HasValue)
			{
				if (SubstituteAddition.Value >= 0)
				{
					var stornoHours = SubstituteAddition.Value;
					var workHours = stornoHours;
					// The jumper branch applies only with a tax type selected, IsJumper true and
					// no target hours. A deviation whose wage type is not HolidayProductive books
					// all added hours as one part of that wage type and returns early.
					// HolidayProductive falls through to the holiday check.
					if (Parent.ZoneScheduleSettings.SelectedEmployeeTaxType != null && (Parent.ZoneScheduleSettings.IsJumper ?? false) )
					{
						if( !HoursTarget.HasValue )
						{
							var isHolidayProductive = false;
							if( TY_S_HoursRealDeviationID != null && SelectedHoursRealItem.Child.TY_S_WageTypeID!= null  ) 
							{
								if((WageType)SelectedHoursRealItem.Child.TY_S_WageTypeID !=  WageType.HolidayProductive  )  
								{
									var wt = (WageType)SelectedHoursRealItem.Child.TY_S_WageTypeID;
									parts.Add(new BillingPart
									{
										Hours = stornoHours,
										HoursBreakIncluded = 0.00,
										IsAdditional = true,
										IsOverNight = false,
										IsTimeIndeterminate = true,
										RelatedDay = today,
										WageType = wt,
										DayType = DayType.NormalDay
									});
									DoNotCountAdditionDetailItems = true;
									return parts;
								}
								isHolidayProductive = true;
							}

							// Versuch mit Feiertag nach Personal Gruppe aus Objekt nun    
							if ( !isHolidayProductive && DayType == DayType.PublicHoliday )      
							{
								parts.Add(new BillingPart
								{
									Hours = stornoHours,
									HoursBreakIncluded = 0.00,
									IsAdditional = true,
									IsOverNight = false,
									IsTimeIndeterminate = true,
									RelatedDay = today,
									WageType = WageType.HolidayUnproductive,
									DayType = DayType.NormalDay
								});
								DoNotCountAdditionDetailItems = true;
								return parts;
							}
						}
					}

					// Details with positive hours take precedence. When any exist, the result
					// holds only parts built from them, and the VT split below is never reached.
					if (AdditionDetailItems.Any(x => (PrimitiveConversions.GetDoubleFromString(x.HoursTotal) > 0)))
					{
						var stornoAdditions = new List<BillingPart>();

						foreach (var detail in AdditionDetailItems.Where(x => (PrimitiveConversions.GetDoubleFromString(x.HoursTotal) > 0)).ToArray())
						{
							var hoursTotalDetail = PrimitiveConversions.GetDoubleFromString(detail.HoursTotal);
							if (hoursTotalDetail != null)
							{
								var isUnproductive = detail.SelectedCraftType?.IsUnproductive ?? false;

								var beginTime = PrimitiveConversions.Get24HTimeSpanFromString(detail.BeginTime);
								var endTime = PrimitiveConversions.Get24HTimeSpanFromString(detail.EndTime);

								// Einbuchung der Arbeitsstunden
								var detailParts = new List<BillingPart>();
								// With both times given, the span is split into night and day
								// parts by GetBillingParts. Otherwise the detail's total becomes
								// one untimed part.
								if (beginTime != null && endTime != null)
								{
									detailParts.AddRange(GetBillingParts(today, beginTime, endTime, true));
								}
								else
								{
									detailParts.Add(new BillingPart
									{
										RelatedDay = today,
										Hours = hoursTotalDetail.Value,
										IsAdditional = true,
										IsTimeIndeterminate = true,
										IsOverNight = false
									});
								}

								// Ausbuchung der Pause von den Arbeitszeiten durch gefangen setzen
								var workBreakSearch = PrimitiveConversions.GetDoubleFromString(detail.WorkBreak);
								if (workBreakSearch != null)
								{
									var workBreakSum = workBreakSearch.Value;

									foreach (var otherItem in detailParts.Where(x => !x.IsOverNight))
									{
										otherItem.HoursBreakIncluded += Math.Min(workBreakSum, otherItem.Hours);
										otherItem.Hours -= otherItem.HoursBreakIncluded;
										workBreakSum -= otherItem.HoursBreakIncluded;

										if (workBreakSum <= 0)
										{
											break;
										}
									}
								}
								var workBreakNightSearch = PrimitiveConversions.GetDoubleFromString(detail.WorkBreakNight);
								if (workBreakNightSearch != null)
								{
									var workBreakSum = workBreakNightSearch.Value;

									foreach (var otherItem in detailParts.Where(x => x.IsOverNight))
									{
										otherItem.HoursBreakIncluded += Math.Min(workBreakSum, otherItem.Hours);
										otherItem.Hours -= otherItem.HoursBreakIncluded;
										workBreakSum -= otherItem.HoursBreakIncluded;

										if (workBreakSum <= 0)
										{
											break;
										}
									}
								}

								foreach (var billing in detailParts)
								{
									billing.DayType = HolidayCalculator.GetDayType(billing.RelatedDay, Parent.Parent.DataService.DataRepository, federalStateId, cObjectID, out var _, true);
									// Productive crafts follow the order holiday, then Sunday,
									// then night, then productive for each part. Crafts flagged
									// unproductive always get Unproductive.
									if (!isUnproductive)
									{
										if (billing.DayType == DayType.PublicHoliday)
										{
											billing.WageType = WageType.HolidayProductive;
										}
										else
										if (billing.RelatedDay.DayOfWeek == DayOfWeek.Sunday)
										{
											billing.WageType = WageType.SundayAddition;
										}
										else
										if (billing.IsOverNight)
										{
											billing.WageType = WageType.NightAddition;
										}
										else
										{
											billing.WageType = WageType.Productive;
										}
									}
									else
									{
										billing.WageType = WageType.Unproductive;
									}
								}

								stornoAdditions.AddRange(detailParts);
							}
						}
						return stornoAdditions;
					}
					// konnte nicht verrechnet werden -> auf Vt (bez. Revier) Grund prüfen

					var vts = ResolveVt(SubstituteReason);
					double additionDayPart = 0;
					double additionNightPart = 0;
					double additionSundayPart = 0;
					double additionHolidayPart = 0;

					var anyVtReasonGiven = vts.Any();
					if (anyVtReasonGiven)
					{
						foreach (var vtSource in vts)
						{
							var otherZone = Parent.Parent.ZoneSchedules.FirstOrDefault(x => (x.Child.Number == vtSource));
							// A VT number naming this row's own zone, or matching no zone, adds
							// nothing.
							if ((otherZone != null) && (otherZone != Parent))
							{
								var otherItem = otherZone.DayRows.First(x => (x.Day == Day));

								// Only rows that have target hours contribute capacity.
								if (otherItem.HoursTarget.HasValue)
								{
									var wageSettings = otherZone.ZoneScheduleSettings.DayControllers[otherItem.DayOfWeek];

									if (otherItem.DayType != DayType.PublicHoliday)
									{
										if (otherItem.DayOfWeek != DayOfWeek.Sunday)
										{
											// On weekdays the capacity is split into day and night
											// hours, each with breaks deducted and rounded to two
											// decimals. Sundays and holidays contribute the
											// controller's HoursTotal instead.
											var exceptNight = GetHoursExceptNightTime(wageSettings);
											if (exceptNight.HasValue)
											{
												additionDayPart += Math.Round(exceptNight.Value, 2, MidpointRounding.AwayFromZero);
											}
											var inNight = GetHoursInNightTime(wageSettings);
											if (inNight.HasValue)
											{
												additionNightPart += Math.Round(inNight.Value, 2, MidpointRounding.AwayFromZero);
											}
										}
										else
										{
											var hoursTotalWage = PrimitiveConversions.GetDoubleFromString(wageSettings.HoursTotal);
											if (hoursTotalWage.HasValue)
											{
												additionSundayPart += hoursTotalWage.Value;
											}
										}
									}
									else
									{
										var hoursTotal = PrimitiveConversions.GetDoubleFromString(wageSettings.HoursTotal);
										if (hoursTotal.HasValue)
										{
											additionHolidayPart += hoursTotal.Value;
										}
									}
								}
							}
						}
					}

					var maxStornoWorkHours = 0d;
					var maxStornoNightHours = 0d;
					var maxStornoSundayHours = 0d;
					var maxStornoFederalHolidayHours = 0d;

					// falls VTs übergeben wurden, die Stunden auf die Anteile der VT-Reviere verteilen
					if (anyVtReasonGiven)
					{
						// The added hours fill the day, night, Sunday and holiday buckets in that
						// order, each capped at its capacity. Example: 6h with 4h day and 1h night
						// capacity gives 4 work, 1 night and 1h left over.
						maxStornoWorkHours += Math.Min(workHours, additionDayPart);
						workHours = Math.Max(0, workHours - additionDayPart);

						maxStornoNightHours += Math.Min(workHours, additionNightPart);
						workHours = Math.Max(0, workHours - additionNightPart);

						maxStornoSundayHours += Math.Min(workHours, additionSundayPart);
						workHours = Math.Max(0, workHours - additionSundayPart);

						maxStornoFederalHolidayHours += Math.Min(workHours, additionHolidayPart);
						workHours = Math.Max(0, workHours - additionHolidayPart);
					}

					// The left-over hours go to a bucket chosen by this row's own day type.
					// Continuing the example on a weekday, the work bucket becomes 5.
					if (workHours > 0)
					{
						// Überhang
						if (DayType == DayType.PublicHoliday)
						{
							maxStornoFederalHolidayHours += workHours;
						}
						else
						{
							if (DayOfWeek == DayOfWeek.Sunday)
							{
								maxStornoSundayHours += workHours;
							}
							else
							{
								maxStornoWorkHours += workHours;
							}
						}
					}
					// Each non-empty bucket becomes one untimed additional part. The night bucket
					// is booked with IsOverNight false and only its wage type marks it as night.
					if (maxStornoWorkHours > 0)
					{
						maxStornoWorkHours = Math.Round(maxStornoWorkHours, 2, MidpointRounding.AwayFromZero);

						parts.Add(new BillingPart
						{
							Hours = maxStornoWorkHours,
							HoursBreakIncluded = 0.00,
							IsAdditional = true,
							IsOverNight = false,
							IsTimeIndeterminate = true,
							RelatedDay = today,
							WageType = WageType.Productive,
							DayType = DayType.NormalDay
						});
					}
					if (maxStornoNightHours > 0)
					{
						maxStornoNightHours = Math.Round(maxStornoNightHours, 2, MidpointRounding.AwayFromZero);

						parts.Add(new BillingPart
						{
							Hours = maxStornoNightHours,
							HoursBreakIncluded = 0.00,
							IsAdditional = true,
							IsOverNight = false,
							IsTimeIndeterminate = true,
							RelatedDay = today,
							WageType = WageType.NightAddition,
							DayType = DayType.NormalDay
						});
					}
					if (maxStornoSundayHours > 0)
					{
						maxStornoSundayHours = Math.Round(maxStornoSundayHours, 2, MidpointRounding.AwayFromZero);

						parts.Add(new BillingPart
						{
							Hours = maxStornoSundayHours,
							HoursBreakIncluded = 0.00,
							IsAdditional = true,
							IsOverNight = false,
							IsTimeIndeterminate = true,
							RelatedDay = today,
							WageType = WageType.SundayAddition,
							DayType = DayType.Sunday
						});
					}
					if (maxStornoFederalHolidayHours > 0)
					{
						maxStornoFederalHolidayHours = Math.Round(maxStornoFederalHolidayHours, 2, MidpointRounding.AwayFromZero);

						parts.Add(new BillingPart
						{
							Hours = maxStornoFederalHolidayHours,
							HoursBreakIncluded = 0.00,
							IsAdditional = true,
							IsOverNight = false,
							IsTimeIndeterminate = true,
							RelatedDay = today,
							WageType = WageType.HolidayProductive,
							DayType = DayType.PublicHoliday
						});
					}
				}
				else if (HoursTarget.HasValue)
				{
					// es wird etwas manuelles gebucht
					var dayType = DayType.NormalDay;
					var wageType = WageType.Productive;
					// The default wage type comes from the holiday, Sunday or night status. Night
					// is detected from the timed parts CalculateBillingParts has already added to
					// BillingParts. A selected deviation's wage type overrides the default.
					if (DayType == DayType.PublicHoliday)
					{
						dayType = DayType.PublicHoliday;
						wageType = WageType.HolidayUnproductive;
					}
					else
					if (DayOfWeek == DayOfWeek.Sunday)
					{
						dayType = DayType.Sunday;
						wageType = WageType.SundayAddition;
					}
					else if (BillingParts.Any(x => x.IsOverNight))
					{
						wageType = WageType.NightAddition;
					}

					if (SelectedHoursRealItem?.Child.TY_S_WageTypeID != null)
					{
						wageType = (WageType)SelectedHoursRealItem.Child.TY_S_WageTypeID.Value;
					}

					var hours = Math.Max(SubstituteAddition.Value, HoursTarget.Value * -1);
					if (wageType == WageType.NightAddition)
					{
						// onlyNightPart is the negated total of night hours. Example: 2 night
						// hours and hours -5 give -2; since -5 < -2, the result is -2
						// NightAddition and -3 Productive. A smaller deduction stays one part.
						var onlyNightPart = Math.Round(BillingParts.Where(x => x.IsOverNight).Sum(x => x.Hours), 2) * -1;
						if (hours < onlyNightPart)
						{
							parts.Add(
								new BillingPart
								{
									Hours = onlyNightPart,
									HoursBreakIncluded = 0,
									IsAdditional = false,
									IsOverNight = false,
									IsTimeIndeterminate = true,
									RelatedDay = today,
									WageType = WageType.NightAddition,
									DayType = dayType,
								});
							parts.Add(
								new BillingPart
								{
									Hours = hours - onlyNightPart,
									HoursBreakIncluded = 0,
									IsAdditional = false,
									IsOverNight = false,
									IsTimeIndeterminate = true,
									RelatedDay = today,
									WageType = WageType.Productive,
									DayType = dayType,
								});
						}
						else
						{
							parts.Add(
								new BillingPart
								{
									Hours = hours,
									HoursBreakIncluded = 0,
									IsAdditional = false,
									IsOverNight = false,
									IsTimeIndeterminate = true,
									RelatedDay = today,
									WageType = wageType,
									DayType = dayType,
								});
						}
					}
					else
					{
						parts.Add(
							new BillingPart
							{
								Hours = hours,
								HoursBreakIncluded = 0,
								IsAdditional = false,
								IsOverNight = false,
								IsTimeIndeterminate = true,
								RelatedDay = today,
								WageType = wageType,
								DayType = dayType,
							});
					}
				}
			}

			return parts;
		}

		/// <summary>
		/// Splits a start-to-end time span into parts along fixed windows over two calendar days:
		/// 00–04, 04–05 and 22–24 count as night, 05–22 as day. An end before the start moves the
		/// end to the next day. Example: 20:00–06:00 gives 2h day, 2h night, then next day 4h
		/// night, 1h night and 1h day, 10h in total. Equal start and end give no parts.
		/// </summary>
		private List<BillingPart> GetBillingParts(DateTime relatedDay, TimeSpan? workStartTime, TimeSpan? workEndTime, bool isAdditional)
		{
			var p = new List<BillingPart>();

			if (workStartTime.HasValue && workEndTime.HasValue)
			{
				// wird benötigt für den Abgleich der DateTime Objekte bzw Uhrzeiten
				relatedDay = relatedDay.Date;

				var d1 = relatedDay.Add(workStartTime.Value);
				var d2 = relatedDay.Add(workEndTime.Value);
				var mustAddDayAfterPart = d1 > d2;
				if (mustAddDayAfterPart)
					d2 = d2.AddDays(1);

				// Total of the whole span, rounded once, used below to correct the rounding of the
				// individual parts.
				var hoursTotal = Math.Round(((decimal)(d2 - d1).TotalMinutes / 60), 2, MidpointRounding.AwayFromZero);
				decimal hoursTotalReal = 0;

				var r1 = new DateRange(d1, d2);

				var dateTimeRanges = new Dictionary<DateRange, bool>()
				{
					{new DateRange(relatedDay, relatedDay.AddHours(4)), true},
					{new DateRange(relatedDay.AddHours(4), relatedDay.AddHours(5)), true},
					{new DateRange(relatedDay.AddHours(5), relatedDay.AddHours(22)), false},
					{new DateRange(relatedDay.AddHours(22), relatedDay.AddDays(1)), true},
				};
				dateTimeRanges.Add(new DateRange(relatedDay.AddDays(1), relatedDay.AddDays(1).AddHours(4)), true);
				dateTimeRanges.Add(new DateRange(relatedDay.AddDays(1).AddHours(4), relatedDay.AddDays(1).AddHours(5)), true);
				dateTimeRanges.Add(new DateRange(relatedDay.AddDays(1).AddHours(5), relatedDay.AddDays(1).AddHours(22)), false);
				dateTimeRanges.Add(new DateRange(relatedDay.AddDays(1).AddHours(22), relatedDay.AddDays(2)), true);

				foreach (var range in dateTimeRanges)
				{
					var intersection = DateRange.Intersect(range.Key, r1);

					if (intersection != null)
					{
						var hours = intersection.Value.Diff;
						// Intersections of zero length, where the span only touches a window
						// boundary, produce no part.
						if (hours.HasValue && hours.Value.TotalMinutes > 0 && intersection.Value.From.HasValue && intersection.Value.To.HasValue)
						{
							var hoursInsideBilling = (decimal)hours.Value.TotalMinutes / 60;
							hoursTotalReal += Math.Round(hoursInsideBilling, 2, MidpointRounding.AwayFromZero);

							var dateFrom = intersection.Value.From.Value;
							var dateTo = intersection.Value.To.Value;

							var part = new BillingPart
							{
								RelatedDay = dateFrom.Date,
								TimeFrom = dateFrom,
								TimeTo = dateTo,
								Hours = (double)hoursInsideBilling,
								IsAdditional = isAdditional,
								IsTimeIndeterminate = false,
								IsOverNight = range.Value
							};
							// In new tax mode night parts are flagged as taxed, except the
							// next-day 00:00–04:00 part of a span crossing midnight.
							if (part.IsOverNight && Parent.IsNewTaxMode)
							{
								part.IsNightAdditionWithTax = true;

								if (mustAddDayAfterPart)
								{
									// Ausnahme von steuerfreier Regelung: Zeitgutschrift am Ende der Mehrarbeit 04:00 Uhr Mo - Fr
									if (range.Key.From == relatedDay.AddDays(1) && range.Key.To == relatedDay.AddDays(1).AddHours(4))
									{
										part.IsNightAdditionWithTax = false;
									}
								}
							}
							p.Add(part);
						}
					}
				}

				// Rundungsdifferenzen auf den letzten Teil buchen
				hoursTotalReal = Math.Round(hoursTotalReal, 2, MidpointRounding.AwayFromZero);
				// Example: 21:40–22:20 gives two 20-minute parts of 0.33 each. Their sum is 0.66
				// against a total of 0.67, so the last part gets +0.01.
				if (hoursTotal != hoursTotalReal)
				{
					var additional = hoursTotal - hoursTotalReal;
					p.Last().Hours += (double)additional;
				}
			}

			return p;
		}

		/// <summary>
		/// With a manual advice the planned HoursTotal is returned as it is. Otherwise the
		/// non-night hours of the work window, minus the day break and never below 0, are returned.
		/// A null result from the helper stays null.
		/// </summary>
		public static double? GetHoursExceptNightTime(WeekDayController dayController)
		{
			if (!string.IsNullOrWhiteSpace(dayController.ManualAdvice))
			{
				return PrimitiveConversions.GetDoubleFromString(dayController.HoursTotal);
			}

			var workTimeFrom = PrimitiveConversions.Get24HTimeSpanFromString(dayController.WorkStart);
			var workTimeTo = PrimitiveConversions.Get24HTimeSpanFromString(dayController.WorkEnd);

			var hours = Calculations.GetHoursExceptNightTime(workTimeFrom, workTimeTo);

			var workBreakSearch = PrimitiveConversions.GetDoubleFromString(dayController.WorkBreak);
			if (hours.HasValue && workBreakSearch.HasValue)
			{
				hours = Math.Max(0, hours.Value - workBreakSearch.Value);
			}

			return hours;
		}

		/// <summary>
		/// Manual advice yields null, so such rows add no night capacity. Otherwise the night hours
		/// minus the night break, never below 0, are returned.
		/// </summary>
		public static double? GetHoursInNightTime(WeekDayController dayController)
		{
			if (!string.IsNullOrWhiteSpace(dayController.ManualAdvice))
			{
				return null;
			}

			var workTimeFrom = PrimitiveConversions.Get24HTimeSpanFromString(dayController.WorkStart);
			var workTimeTo = PrimitiveConversions.Get24HTimeSpanFromString(dayController.WorkEnd);

			var hours = Calculations.GetHoursInNightTime(workTimeFrom, workTimeTo);

			var workBreakSearch = PrimitiveConversions.GetDoubleFromString(dayController.WorkBreakNight);
			if (hours.HasValue && workBreakSearch.HasValue)
			{
				hours = Math.Max(0, hours.Value - workBreakSearch.Value);
			}

			return hours;
		}

		/// <summary>
		/// Looks up the wage type of the record's deviation. Productive is used when there is no
		/// deviation or the deviation has no wage type.
		/// </summary>
		private WageType GetWageType(S_DaySchedules daySchedule)
		{
			if (daySchedule.TY_S_HoursRealDeviationID != null)
			{
				var wageType = Parent.Parent.HoursRealDeviations[daySchedule.TY_S_HoursRealDeviationID.Value].TY_S_WageTypeID;
				return wageType != null ? (WageType)wageType.Value : WageType.Productive;
			}
			else
			{
				return WageType.Productive;
			}
		}

		/// <summary>
		/// Broader than IsChanged: it compares every mirrored field with Child and asks each
		/// detail. Without a Child, only queued deletions count as changes.
		/// </summary>
		public bool HasChanges()
		{
			if (Child != null)
			{
				if (!object.Equals(Child.HoursTarget, HoursTarget) ||
					Child.HoursTargetDisplay != HoursTargetDisplay ||
					Child.TY_S_HoursRealDeviationID != TY_S_HoursRealDeviationID ||
					Child.HoursReason != HoursReason ||
					Child.HoursPercentageDisplay != HoursPercentageDisplay ||
					!object.Equals(Child.SubstituteAddition, SubstituteAddition) ||
					Child.SubstituteReason != SubstituteReason ||
					AdditionDetailItems.Any(x => x.HasChanges))
				{
					return true;
				}
			}

			return _toBeDeletedDetails.Any();
		}

		/// <summary>
		/// Collections and commands are created before RejectChanges, because RejectChanges clears
		/// and fills AdditionDetailItems. IsInitialized is set only afterwards, so the change
		/// handlers skip cross-row updates and RequireChild during the load. Validation then runs
		/// once.
		/// </summary>
		private void Initialize()
		{
			BillingParts = new ObservableCollection<BillingPart>();
			AdditionDetailItems = new ObservableCollection<AdditionDetailItem>();
			// Can-execute follows HasToBeApproved. AcceptChanges and Approve refresh it through
			// RaiseCanExecuteChanged.
			ApproveCommand = new DelegateCommand(Approve, () =>
																		{
																			return HasToBeApproved;
																		});
			ApproveAllSelectedCommand = new DelegateCommand(ApproveAllSelected);
			ApproveAllSelectedAllZonesCommand = new DelegateCommand(ApproveAllSelectedAllZones);

			CellWarnings = new string[6];
			CellHasWarning = new bool[6];

			RejectChanges();

			IsInitialized = true;

			ValidateDayRow();
		}

		/// <summary>
		/// Runs only for users with write access and after initialization. It turns a blank reason
		/// into null, rewrites a VT list into the form RebuildVts gives, then visits every other
		/// zone's row for the same day. A row named here gets a substitution detail pointing back
		/// to this zone, unless it has one; a row no longer named loses such details. Example: zone
		/// 12 typing "vt 7" gives zone 7's row a detail for zone 12, with times from zone 12's
		/// weekday settings.
		/// </summary>
		private void OnHoursReasonChanged()
		{
			if (!Parent.Parent.HasUserWriteAccess)
			{
				return;
			}

			if (!IsInitialized)
				return;

			try
			{
				// The field is written directly so that the setter and this handler are not
				// entered again.
				if (string.IsNullOrWhiteSpace(HoursReason) && HoursReason != null)
				{
					_hoursReason = null;
					RaisePropertyChanged(nameof(HoursReason));
				}

				var vts = ResolveVt(HoursReason);
				if (vts.Any())
				{
					var hours = RebuildVts(vts);
					// Example: "vt 7,12" is stored as "VT 7+12".
					if (HoursReason != hours)
					{
						_hoursReason = hours;
						RaisePropertyChanged(nameof(HoursReason));
					}
				}

				var currentNumber = Parent.Child.Number;
				// currentZoneItem stays null when this zone has no entry in SubstituteZoneItems.
				Parent.Parent.SubstituteZoneItems.TryGetValue(Parent.ZoneSchedule.S_ZoneScheduleID, out var currentZoneItem);

				var substituteCraftType = Parent.Parent.CraftTypes.FirstOrDefault(x => x.IsSubstitution);

				// fast alle anderen DayRows an anderen Reviern besitzen dasselbe Feld
				foreach (var otherZone in Parent.Parent.ZoneSchedules)
				{
					if (otherZone != Parent)
					{
						var otherItem = otherZone.DayRows.First(x => (x.Day == Day));

						var otherNumber = otherZone.Child.Number;
						// Zone numbers the other row already lists in its substitution details.
						var otherVts = new HashSet<string>(otherItem.AdditionDetailItems
							.Where(x => x.IsSubstitution && x.SelectedSubstituteItem != null)
							.Select(x => x.SelectedSubstituteItem.ZoneNumber));

						var createRow = false;
						var removeRow = false;
						if (vts.Contains(otherNumber))
						{
							if (!otherVts.Contains(currentNumber))
							{
								otherVts.Add(currentNumber);

								var wageSettings = Parent.ZoneScheduleSettings.DayControllers[DayOfWeek];
								otherItem.AdditionDetailItems.Add(new AdditionDetailItem(
									otherItem, null, true)
								{
									SelectedSubstituteItem = currentZoneItem,
									SelectedCraftType = substituteCraftType,
									BeginTime = wageSettings?.WorkStart,
									EndTime = wageSettings?.WorkEnd,
									WorkBreak = wageSettings?.WorkBreak,
									WorkBreakNight = wageSettings?.WorkBreakNight,
								});
								otherItem.SetRequireChild();
								createRow = true;
							}
						}
						else
						if (otherVts.Contains(currentNumber))
						{
							otherVts.Remove(currentNumber);
							foreach (var addition in otherItem.AdditionDetailItems.Where(
								x => x.IsSubstitution && (x.SelectedSubstituteItem != null) && (x.SelectedSubstituteItem.ZoneNumber == currentZoneItem?.ZoneNumber)
								).ToArray())
							{
								addition.DeleteDetail(false, false);
							}
							removeRow = true;
						}

						// After a change, the other row recomputes its highlight, RequireChild and
						// reason text, and its zone recalculates its totals.
						if (createRow || removeRow)
						{
							otherItem.IsHighlighted = otherVts.Any();
							otherItem.SetRequireChild();
							otherItem.RefreshCustomSubstituteReason();
							otherItem.Parent.RecalculateAll();
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Runs even when the cross-zone update above threw, because the catch block discards
			// the exception.
			SetRequireChild();
		}

		private void OnHoursTargetChanged()
		{
			SetRequireChild();
		}

		public void OnRefreshCraftTypeDetails()
		{
			RaisePropertyChanged(nameof(CustomWorkTimeDisplay));
			RaisePropertyChanged(nameof(CustomWorkTimeToolTip));
			if (IsInitialized)
			{
				Parent.ZoneScheduleSettings.CalculateCraftTypeSummary();
				Parent.Parent.RefreshCraftTypeSummary();
			}
		}

		/// <summary>
		/// Keeps TY_S_HoursRealDeviationID in step with the selected item and then tells the zone
		/// once initialization is done.
		/// </summary>
		private void OnSelectedHoursRealItemChanged()
		{
			if (SelectedHoursRealItem == null)
			{
				if (TY_S_HoursRealDeviationID != null)
				{
					TY_S_HoursRealDeviationID = null;
				}
			}
			else
			{
				// The cast makes the stored short ID comparable with the item's ID.
				if (((int?)TY_S_HoursRealDeviationID) != SelectedHoursRealItem.Child.TY_S_HoursRealDeviationID)
				{
					TY_S_HoursRealDeviationID = SelectedHoursRealItem.Child.TY_S_HoursRealDeviationID;
				}
			}

			SetRequireChild();
			if (IsInitialized)
			{
				Parent.OnDayRowItemChanged(this);
			}
		}

		/// <summary>
		/// Normalises the display text through a float parse formatted with the current UI culture,
		/// then derives SubstituteAddition from it. Text that does not parse becomes null, which
		/// clears the addition.
		/// </summary>
		private void OnSubstituteAdditionDisplayChanged()
		{
			ValidateFloatInput(SubstituteAdditionDisplay, ref _substituteAdditionDisplay, nameof(SubstituteAdditionDisplay));
			SubstituteAddition = PrimitiveConversions.GetDoubleFromString(SubstituteAdditionDisplay);

			if (IsInitialized)
			{
				SetRequireChild();
				ValidateDayRow();
				Parent.OnDayRowItemChanged(this);
			}
		}

		/// <summary>
		/// A blank reason is stored as null, and the highlight is dropped once the reason no longer
		/// contains "vt" in any case.
		/// </summary>
		private void OnSubstituteReasonChanged()
		{
			if (string.IsNullOrWhiteSpace(SubstituteReason) && SubstituteReason != null)
			{
				_substituteReason = null;
				RaisePropertyChanged(nameof(SubstituteReason));
			}

			if (IsHighlighted)
			{
				if (string.IsNullOrWhiteSpace(SubstituteReason) || !SubstituteReason.ToLower().Contains("vt"))
				{
					IsHighlighted = false;
				}
			}

			if (IsInitialized)
			{
				SetRequireChild();

				ValidateDayRow();

				Parent.ZoneScheduleSettings.CalculateVtSum();
			}
		}

		/// <summary>
		/// Grid fill-down. The snapshot is taken on the first populated cell so that IsChanged
		/// works without BeginEdit. A column that may not be filled still reports the source cell
		/// as accepted.
		/// </summary>
		public void PopulateValue(DataGridCellPopulateInfo info)
		{
			if (CanPopulate(info.TargetIndex))
			{
				if (ValuesBeforeEdit == null)
				{
					ValuesBeforeEdit = CurrentEditableValues();
				}
				SetColumn(info.TargetIndex, info.SourceValue);
			}
			else
			{
				if (info.IsSourceCell)
				{
					info.IsValueAccepted = true;
				}
			}
		}

		/// <summary>
		/// Sorts by the numbers left-padded with zeros to five characters, so plain numbers sort
		/// numerically. Example: {"12", "7", "3"} gives "VT 3+7+12".
		/// </summary>
		public static string RebuildVts(HashSet<string> vts)
		{
			return "VT " + string.Join("+", vts.OrderBy(x => x.PadLeft(5, '0')));
		}

		/// <summary>
		/// Sums the detail hours as decimals, so for example 0.1 and 0.2 give exactly 0.3. The sum
		/// is null when no detail has hours text, and unreadable totals count as 0. A different sum
		/// is routed through SubstituteAdditionDisplay; an equal one only refreshes RequireChild.
		/// </summary>
		public void RefreshAdditionSumFromAdditionDetails()
		{
			double? s = AdditionDetailItems.Any(x => !string.IsNullOrWhiteSpace(x.HoursTotal))
				? (double)(AdditionDetailItems.Sum(x => (decimal)(PrimitiveConversions.GetDoubleFromString(x.HoursTotal) ?? 0)))
				: null;
			if (!object.Equals(s, SubstituteAddition))
			{
				SubstituteAdditionDisplay = PrimitiveConversions.GetStringFromDouble(s);
			}
			else
			{
				SetRequireChild();
			}
		}

		/// <summary>
		/// When substitution details with a chosen zone exist and the typed reason is a VT list,
		/// the typed reason is cleared, since CustomSubstituteReason now shows the same link.
		/// CustomSubstituteReason is refreshed in every case.
		/// </summary>
		public void RefreshCustomSubstituteReason()
		{
			if (!string.IsNullOrWhiteSpace(SubstituteReason))
			{
				if (AdditionDetailItems.Any(x => x.IsSubstitution && x.SelectedSubstituteItem != null) && VT_REGEX.IsMatch(SubstituteReason))
				{
					_substituteReason = null;
					RaisePropertyChanged(SubstituteReason);
					SetRequireChild();

					ValidateDayRow();

					Parent.ZoneScheduleSettings.CalculateVtSum();
				}
			}

			RaisePropertyChanged(nameof(CustomSubstituteReason));
		}

		/// <summary>
		/// Reloads every field from Child through the setters, or clears the reason and addition
		/// fields when there is no Child. Details are rebuilt from the month result only for a
		/// stored record (ID above 0). They then refresh the addition sum, the reason text and the
		/// craft type summaries.
		/// </summary>
		public void RejectChanges()
		{
			AdditionDetailItems.Clear();
			_toBeDeletedDetails.Clear();
			if (Child != null)
			{
				HoursTarget = Child.HoursTarget;
				HoursTargetDisplay = Child.HoursTargetDisplay;
				SelectedHoursRealItem = HoursRealItems.FirstOrDefault(x => x.Child.TY_S_HoursRealDeviationID == Child.TY_S_HoursRealDeviationID);
				HoursReason = Child.HoursReason;
				HoursPercentageDisplay = Child.HoursPercentageDisplay;
				SubstituteAdditionDisplay = PrimitiveConversions.GetStringFromDouble(Child.SubstituteAddition);
				SubstituteReason = Child.SubstituteReason;
			}
			else
			{
				SelectedHoursRealItem = null;
				HoursReason = null;
				SubstituteAdditionDisplay = null;
				SubstituteReason = null;
			}

			if (Child?.S_DayScheduleID > 0)
			{
				var updateSums = false;
				foreach (var detail in Parent.Parent.MonthScheduleResult.S_DayAdditionDetails.Where(x => x.S_DayScheduleID == Child.S_DayScheduleID).ToList())
				{
					AdditionDetailItems.Add(new AdditionDetailItem(this, detail, detail.IsSubstitution));
					updateSums = true;
				}

				if (updateSums)
				{
					RefreshAdditionSumFromAdditionDetails();
					RefreshCustomSubstituteReason();
				}

				OnRefreshCraftTypeDetails();
			}
		}

		/// <summary>
		/// Returns the VT numbers of a reason in upper case. The set is empty for null, blank or
		/// non-VT text, and duplicates collapse. Example: "vt 3a, 3A + 5" gives {"3A", "5"}.
		/// </summary>
		public static HashSet<string> ResolveVt(string input)
		{
			var s = new HashSet<string>();

			if (!string.IsNullOrWhiteSpace(input))
			{
				var data = input.ToUpper().Trim();
				if (data.StartsWith("VT"))
				{
					var match = VT_REGEX.Match(data);
					if (match.Success)
					{
						s.Add(match.Groups[1].Value);
						if (match.Groups[3].Captures.Count > 0)
						{
							foreach (Capture cap in match.Groups[3].Captures)
							{
								s.Add(cap.Value);
							}
						}
					}
				}
			}

			return s;
		}

		/// <summary>
		/// Writes a grid column's value. Column 1 picks a deviation by short name, 3 HoursReason, 4
		/// the added hours text, 5 SubstituteReason. Clearing 5 deletes substitution details;
		/// clearing 6 deletes the other details. Columns 0 and 2, like any other unlisted column,
		/// throw.
		/// </summary>
		public void SetColumn(int column, string value)
		{
			switch (column)
			{
				// Zeit-Soll
				case 1:
					var newHoursRealItem = HoursRealItems.FirstOrDefault(x => x.Child.ShortName == value);
					// in einen feiertagslauf nur produktiv TYS erlaubt, behandelt in SelectedHoursRealItem
					if (newHoursRealItem != null && newHoursRealItem.Child.DoNotMassApplyForPublicHolidays && Day.DayType == DayType.PublicHoliday)
					{
						// On a holiday, a deviation flagged DoNotMassApplyForPublicHolidays is not
						// applied, and the current selection is kept.
						newHoursRealItem = SelectedHoursRealItem;
					}

					if (SelectedHoursRealItem != newHoursRealItem)
					{
						SelectedHoursRealItem = newHoursRealItem;
					}
					break;

				// Tel.
				case 3:
					if (HoursReason != value)
						HoursReason = value;
					break;

				// Zus.
				case 4:
					if (SubstituteAdditionDisplay != value)
						SubstituteAdditionDisplay = value;
					break;

				// refresh adition summary (update needs refreshing adition detail items)
				case 5:
					if (SubstituteReason != value)
						SubstituteReason = value;
					if (value == null)
					{
						if (AdditionDetailItems.Any(x => x.IsSubstitution))
						{
							foreach (var item in AdditionDetailItems.Where(x => x.IsSubstitution).ToArray())
							{
								item.DeleteDetail(false, true);
							}
							RefreshAdditionSumFromAdditionDetails();
							OnRefreshCraftTypeDetails();

							RefreshCustomSubstituteReason();
						}
					}
					break;

				// refresh adition summary (update needs refreshing adition detail items)
				case 6:
					if (value == null)
					{
						if (AdditionDetailItems.Any(x => !x.IsSubstitution))
						{
							foreach (var item in AdditionDetailItems.Where(x => !x.IsSubstitution).ToArray())
							{
								item.DeleteDetail(false, false);
							}
							RefreshAdditionSumFromAdditionDetails();
							OnRefreshCraftTypeDetails();
						}
					}
					break;
				default:
					throw new IndexOutOfRangeException("DayRowItem::SetColumn::" + column);
			}
		}

		/// <summary>
		/// Selects the deviation with short name "P", or none when no such item exists.
		/// </summary>
		public void SetProductive()
		{
			SelectedHoursRealItem = HoursRealItems.FirstOrDefault(x => x.Child.ShortName == "P");
		}

		/// <summary>
		/// RequireChild tells AcceptChanges to create a missing record. It becomes true as soon as
		/// a deviation, reason, added hours or changed detail is present. HoursTarget alone does
		/// not set it.
		/// </summary>
		public void SetRequireChild()
		{
			if (!IsInitialized)
				return;

			if (SelectedHoursRealItem != null ||
				!String.IsNullOrWhiteSpace(HoursReason) ||
				SubstituteAddition.HasValue ||
				!String.IsNullOrWhiteSpace(SubstituteReason) ||
				AdditionDetailItems.Any(x => x.HasChanges))
			{
				RequireChild = true;
			}
			else
			{
				RequireChild = false;
			}
		}

		/// <summary>
		/// Reads BillingParts, so CalculateBillingParts must have run first. True when target hours
		/// exist and either the selected deviation is flagged or a part's wage type is in the
		/// parent's list.
		/// </summary>
		public bool ShouldBeSubstractedFromFlatCharge()
		{
			return HoursTarget.HasValue &&
				((SelectedHoursRealItem != null && Parent.Parent.HoursRealDeviations[SelectedHoursRealItem.Child.TY_S_HoursRealDeviationID].SubstractFromFlatCharge)
				||
				BillingParts.Any(x => Parent.Parent.SubstractWageTypesFromFlatCharge.Contains(x.WageType)));
		}

		public override string ToString()
		{
			return $"{Day.Day} : {HoursTarget} - {HoursTargetDisplay} | {(SelectedHoursRealItem != null ? SelectedHoursRealItem.DisplayName : "")}";
		}

		/// <summary>
		/// Column 4 shows the first matching warning: over 13 hours, added hours differing from the
		/// rounded detail total, or positive hours without details outside VT, jumper or key
		/// object. Example: details 1.5 and 2 with 3 added hours gives the mismatch warning. Column
		/// 5 warns when a VT reason and work details coexist.
		/// </summary>
		public void ValidateDayRow()
		{
			if (!IsInitialized)
				return;

			if (SubstituteAddition.HasValue && SubstituteAddition.Value > 13)
			{
				// Eingabe von 13 Stunden und mehr sind ungewöhnlich
				CellHasWarning[4] = true;
				CellWarnings[4] = "Bitte überprüfen Sie die Eingabe von mehr als 13 Stunden!";
			}
			else if (AdditionDetailItems.Any(x => (PrimitiveConversions.GetDoubleFromString(x.HoursTotal)) > 0) && SubstituteAddition != Math.Round(AdditionDetailItems.Sum(x => (PrimitiveConversions.GetDoubleFromString(x.HoursTotal) ?? 0)), 2, MidpointRounding.AwayFromZero))
			{
				// Gesamtstunden der Details entspricht nicht den der erfassten Summe des Tages
				CellHasWarning[4] = true;
				CellWarnings[4] = "Die eingegebenen Zusatzstunden weichen von den erfassten Detailstunden ab!";
			}
			else if (SubstituteAddition > 0 && !AdditionDetailItems.Any() &&
					 !(Parent.ZoneScheduleSettings.SelectedKeyObjectItem?.IsKeyObject ?? false) && !(Parent.ZoneScheduleSettings.IsJumper ?? false) &&
					 (string.IsNullOrWhiteSpace(SubstituteReason) || !VT_REGEX.IsMatch(SubstituteReason)))
			{
				CellHasWarning[4] = true;
				CellWarnings[4] = "Zusatzstunden ohne Zeitangaben dürfen nur bei VT, Springern, Schlüsselobjekten oder Negativstunden erfasst werden!";
			}
			else
			{
				CellHasWarning[4] = false;
				CellWarnings[4] = "";
			}

			if (AdditionDetailItems.Any(x => (!x.IsSubstitution)) && !string.IsNullOrWhiteSpace(SubstituteReason) && VT_REGEX.IsMatch(SubstituteReason))
			{
				CellHasWarning[5] = true;
				CellWarnings[5] = "Bei der gleichzeitigen Angabe von VT und Detailstunden werden die Zusatzstunden zur Summe VT und der Zusammenfassung Gewerke gezählt!";
			}
			else
			{
				CellHasWarning[5] = false;
				CellWarnings[5] = "";
			}

			RaisePropertyChanged(nameof(CellHasWarning));
			RaisePropertyChanged(nameof(CellWarnings));
		}

		/// <summary>
		/// Replaces the backing text with the parsed value formatted in the current UI culture, or
		/// null when parsing fails. The notification is raised only when the text changes.
		/// </summary>
		private void ValidateFloatInput(string input, ref string target, string propertyName)
		{
			var newValue = PrimitiveConversions.GetFloatFromString(input);
			var changed = (newValue == null ? null : newValue.Value.ToString(System.Globalization.CultureInfo.CurrentUICulture));

			if (changed != target)
			{
				target = changed;
				RaisePropertyChanged(propertyName);
			}
		}

		/// <summary>
		/// isFirstDayInMonth is true while no calculated row of this zone has target hours. Column
		/// 1 can be filled then, or when the row has target or added hours; column 3 then, or with
		/// target hours. Column 6 never, all others always.
		/// </summary>
		public bool CanPopulate(int index)
		{
			var isFirstDayInMonth = !Parent.CalculatedDayRows.Any(x => x.HasHoursTarget);

			switch (index)
			{
				// Zeit-Soll
				case 1:
					return isFirstDayInMonth || HoursTarget.HasValue || SubstituteAddition.HasValue;

				// TZT
				case 3:
					return isFirstDayInMonth || HoursTarget.HasValue;

				// details summary
				case 6:
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// Checks in order the previous scheduled day, then the day before it if the previous day
		/// is itself a holiday, then the next day, then the day after it if the next day is a
		/// holiday. The first neighbour for which DenyHolidayWage holds sets the date and the wage
		/// type from its deviation. Example: a Wednesday with target hours and a flagged deviation
		/// before a Thursday holiday denies the wage and records Wednesday.
		/// </summary>
		private WageType CheckIfPublicHolidayWageIsGranted()
		{
			var wageType = WageType.HolidayUnproductive;
			var federalStateId = Parent.Parent.SelectedObject.CurrentFederalStateID;
			var cObjectID = Parent.Parent.SelectedObject.Child.C_ObjectID;
			DateTime? dayBecauseHolidayIsNotGranted = null;

			var startDay = Day.Day;

			var dbBefore = FindDayBefore(startDay);
			// DenyHolidayWage returns false for null, so a missing neighbour never denies.
			if (DenyHolidayWage(dbBefore))
			{
				dayBecauseHolidayIsNotGranted = dbBefore.Date;
				wageType = GetWageType(dbBefore);
			}

			if (!dayBecauseHolidayIsNotGranted.HasValue)
			{
				var beforeHoliday = (dbBefore != null &&
									 (HolidayCalculator.GetDayType(dbBefore.Date, Parent.Parent.DataService.DataRepository, federalStateId, cObjectID, out var _, false) == DayType.PublicHoliday)
									) ? dbBefore : null;
				if (beforeHoliday != null)
				{
					// prüfen, ob der Tag vor dem Feiertag ebenfalls ein Feiertag ist
					var previousBeforeHoliday = FindDayBefore(dbBefore.Date);
					if (DenyHolidayWage(previousBeforeHoliday))
					{
						dayBecauseHolidayIsNotGranted = previousBeforeHoliday.Date;
						wageType = GetWageType(previousBeforeHoliday);
					}
				}

				if (!dayBecauseHolidayIsNotGranted.HasValue)
				{
					var daAfter = FindDayAfter(startDay);
					if (DenyHolidayWage(daAfter))
					{
						if (daAfter.TY_S_HoursRealDeviationID != null)
						{
							dayBecauseHolidayIsNotGranted = daAfter.Date;
							wageType = ((WageType?)Parent.Parent.HoursRealDeviations[daAfter.TY_S_HoursRealDeviationID.Value].TY_S_WageTypeID) ?? WageType.Productive;
						}
					}

					if (!dayBecauseHolidayIsNotGranted.HasValue)
					{
						// prüfen, ob der Tag nach dem Feiertag ebenfalls ein Feiertag ist
						var afterHoliday = (daAfter != null &&
											(HolidayCalculator.GetDayType(daAfter.Date, Parent.Parent.DataService.DataRepository, federalStateId, cObjectID, out var _, false) == DayType.PublicHoliday)
											) ? daAfter : null;
						if (afterHoliday != null)
						{
							var nextAfterHoliday = FindDayAfter(afterHoliday.Date);
							if (DenyHolidayWage(nextAfterHoliday))
							{
								dayBecauseHolidayIsNotGranted = nextAfterHoliday.Date;
								wageType = GetWageType(nextAfterHoliday);
							}
						}
					}
				}
			}

			// The wage counts as granted only while the result is HolidayUnproductive.
			PublicHolidayWageIsGranted = wageType == WageType.HolidayUnproductive;
			DayBecauseHolidayIsNotGranted = dayBecauseHolidayIsNotGranted;

			return wageType;
		}

		/// <summary>
		/// Clearing means writing null through SetColumn, which, for columns 5 and 6, also deletes
		/// details.
		/// </summary>
		public void ClearColumn(int columnIndex)
		{
			if (CanClear(columnIndex))
			{
				SetColumn(columnIndex, null);
			}
		}

		/// <summary>
		/// Leaves the field values as they are. It only ends edit mode and removes the day
		/// highlight once no row of the zone is still in edit.
		/// </summary>
		public void CancelEdit()
		{
			IsInEdit = false;

			if (Day.IsMouseHighlighted)
			{
				if (Parent.DayRows.Count(x => x.IsInEdit) == 0)
				{
					Day.IsMouseHighlighted = false;
				}
			}
		}

		/// <summary>
		/// Columns 0 and 2 can never be cleared, so ClearColumn never passes them to SetColumn.
		/// </summary>
		public bool CanClear(int column)
		{
			// prüfen nach Index
			switch (column)
			{
				// An-/Abwesenheit
				case 0:
				// Gewerke
				case 2:
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// Detached record holding exactly the four fields IsChanged compares.
		/// </summary>
		private S_DaySchedules CurrentEditableValues()
		{
			return new S_DaySchedules
			{
				TY_S_HoursRealDeviationID = TY_S_HoursRealDeviationID,
				HoursReason = HoursReason,
				SubstituteAddition = SubstituteAddition,
				SubstituteReason = SubstituteReason,
			};
		}

		/// <summary>
		/// Keyed by detail ID, so repeated calls for one detail keep a single entry.
		/// </summary>
		public void DeleteDetailOnAcceptChanges(S_DayAdditionDetails child)
		{
			_toBeDeletedDetails[child.S_DayAdditionDetailID] = child;
		}

		/// <summary>
		/// Denies only when this row has no selected deviation and the neighbouring record has
		/// target hours, no added hours, and a deviation flagged
		/// DoNotGrantPublicHolidayIfBeforeOrAfter.
		/// </summary>
		private bool DenyHolidayWage(S_DaySchedules publicHoliday)
		{
			return
				(SelectedHoursRealItem == null) &&
				(publicHoliday != null) &&
				publicHoliday.HoursTarget.HasValue &&
				!publicHoliday.SubstituteAddition.HasValue &&
				publicHoliday.TY_S_HoursRealDeviationID != null &&
				Parent.Parent.HoursRealDeviations[publicHoliday.TY_S_HoursRealDeviationID.Value].DoNotGrantPublicHolidayIfBeforeOrAfter;
		}

		/// <summary>
		/// Ends edit mode without writing to Child; AcceptChanges does that.
		/// </summary>
		public void EndEdit()
		{
			IsInEdit = false;

			if (Day.IsMouseHighlighted)
			{
				if (Parent.DayRows.Count(x => x.IsInEdit) == 0)
				{
					Day.IsMouseHighlighted = false;
				}
			}
		}

		/// <summary>
		/// Looks first for the next row of this zone in the current month with target hours and
		/// returns a detached copy of it. Otherwise it searches next month's stored schedule for
		/// the same object, work zone and employee, walking forward through its weekday plan. Days
		/// without planned hours, days after limitation or discharge, and days outside the week
		/// cycle are skipped. The stored day record, or a new one, receives the date and planned
		/// hours.
		/// </summary>
		private S_DaySchedules FindDayAfter(DateTime relatedDay)
		{
			var service = Parent.Parent.MonthScheduleResult;
			var otherItems = Parent.DayRows;
			var cObjectID = Parent.Child.C_ObjectID;
			var workZoneID = Parent.ZoneSchedule.C_WorkZoneID;
			var employeeID = Parent.ZoneScheduleSettings.SelectedEmployee?.Child.E_EmployeeID;

			// Abfrage nach Folgemonat
			var monthBegin = new DateTime(Day.Day.Year, Day.Day.Month, 1);

			S_DaySchedules daMatching = null;

			// The in-month search applies only when relatedDay lies in the current month, compared
			// by month number.
			var firstInspectedItem = monthBegin.Month == relatedDay.Month
				? otherItems
					.Where(x => x.Day.Day > relatedDay)
					.OrderBy(x => x.Day.Day)
					.FirstOrDefault(x => x.HoursTarget.HasValue)
				: null;

			// gefundener Sollstundeneintrag in der selben Zeile
			if (firstInspectedItem != null)
			{
				daMatching = new S_DaySchedules
				{
					Date = firstInspectedItem.Day.Day,
					HoursTarget = firstInspectedItem.HoursTarget,
					TY_S_HoursRealDeviationID = firstInspectedItem.TY_S_HoursRealDeviationID,
					SubstituteAddition = firstInspectedItem.SubstituteAddition
				};
			}
			else
			{
				// Folgemonat
				var nextMonth = monthBegin.AddMonths(1);
				var endOfMonth = nextMonth.AddMonths(1);
				// Example for March: relatedDay 31 March starts the search on 1 April; relatedDay
				// 1 April, reached through a holiday, starts on 2 April.
				var inspectTime = relatedDay.Month != nextMonth.Month ? nextMonth : relatedDay.AddDays(1);

				var nextMonthSchedule = service.S_MonthSchedules
					.FirstOrDefault(x => (x.C_ObjectID == cObjectID) && (x.BeginTime == nextMonth));
				if (nextMonthSchedule != null)
				{
					var nextMonthZoneSchedule = service.S_ZoneSchedules
						.FirstOrDefault(x => (x.C_WorkZoneID == workZoneID) && (x.S_MonthScheduleID == nextMonthSchedule.S_MonthScheduleID) && (x.E_EmployeeID == employeeID));

					if (nextMonthZoneSchedule != null)
					{
						var m = service.S_WeekDaySchedules
							.Where(x => (x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID))
							.ToDictionary(x => (DayOfWeek)x.DayOfWeek);

						var daysOfMonth = new List<DateTime>();

						for (var day = nextMonth; day < endOfMonth; day = day.AddDays(1))
						{
							daysOfMonth.Add(day);
						}

						var selectedEvenOdd = nextMonthZoneSchedule.IsCycleEven;
						var selectedCycle = nextMonthZoneSchedule.TY_S_WeekCycleID;
						var limitationDate = nextMonthZoneSchedule.LimitationDate;
						var dischargeDate = nextMonthZoneSchedule.DischargeDate;
						// For a once-a-month cycle this holds the ISO week of the first Monday
						// whose week parity matches IsCycleEven; only days in that week count.
						var firstMondayInMonthWeekIsOdd = 0;
						if (selectedEvenOdd.HasValue)
						{
							if (selectedCycle == (short)WeekCycles.OnceInMonth)
							{
								firstMondayInMonthWeekIsOdd = daysOfMonth.First(x => (x.DayOfWeek == DayOfWeek.Monday && (x.CalendarWeekISO() % 2 == 0) == selectedEvenOdd.Value)).CalendarWeekISO();
							}
						}

						for (var workDay = inspectTime; workDay < endOfMonth; workDay = workDay.AddDays(1))
						{
							var dayOfWeek = workDay.DayOfWeek;
							var calWeek = workDay.CalendarWeekISO();
							var calWeekEven = calWeek % 2 == 0;

							if (m.ContainsKey(dayOfWeek))
							{
								var wdSchedule = m[dayOfWeek];

								// A weekday plan of null or 0 hours means no work on that weekday.
								if ((wdSchedule.HoursTotal != null) && (wdSchedule.HoursTotal != 0))
								{
									if (limitationDate != null && (workDay > limitationDate.Value.Date))
									{
										continue;
									}
									if (dischargeDate != null && (workDay > dischargeDate.Value.Date))
									{
										continue;
									}

									if (selectedCycle != null && selectedEvenOdd != null)
									{
										var outOfCycle = false;

										switch ((WeekCycles)selectedCycle)
										{
											case WeekCycles.TwoWeeks:
												{
													outOfCycle = calWeekEven != selectedEvenOdd.Value;
													break;
												}
											case WeekCycles.OnceInMonth:
												{
													outOfCycle = calWeek != firstMondayInMonthWeekIsOdd;
													break;
												}
										}

										if (outOfCycle)
										{
											continue;
										}
									}

									// The found stored record itself receives the planned date and
									// hours.
									daMatching = service.S_DaySchedules.FirstOrDefault(x => (x.Date == workDay) && (x.S_ZoneScheduleID == nextMonthZoneSchedule.S_ZoneScheduleID)) ?? new S_DaySchedules();
									daMatching.Date = workDay;
									daMatching.HoursTarget = wdSchedule.HoursTotal;

									break;
								}
							}
						}
					}
				}
			}

			return daMatching;
		}

		/// <summary>
		/// Mirrors FindDayAfter backwards. The in-month search runs only when relatedDay is after
		/// the first day of the current month, and the fallback walks backwards through the
		/// previous month's weekday plan. monthEnd holds the first day of the current month, the
		/// boundary of both searches.
		/// </summary>
		private S_DaySchedules FindDayBefore(DateTime relatedDay)
		{
			var service = Parent.Parent.MonthScheduleResult;
			var otherItems = Parent.DayRows;
			var cObjectID = Parent.Child.C_ObjectID;
			var workZoneID = Parent.ZoneSchedule.C_WorkZoneID;
			var employeeID = Parent.ZoneScheduleSettings.SelectedEmployee?.Child.E_EmployeeID;

			// Abfrage nach Vormonat
			var monthEnd = new DateTime(Day.Day.Year, Day.Day.Month, 1);

			S_DaySchedules dbMatching = null;

			var lastInspectedItem = relatedDay > monthEnd
				? otherItems
					.Where(x => x.Day.Day < relatedDay)
					.OrderByDescending(x => x.Day.Day)
					.FirstOrDefault(x => x.HoursTarget.HasValue)
				: null;

			// gefundener Sollstundeneintrag in der selben Zeile
			if (lastInspectedItem != null)
			{
				dbMatching = new S_DaySchedules
				{
					Date = lastInspectedItem.Day.Day,
					HoursTarget = lastInspectedItem.HoursTarget,
					TY_S_HoursRealDeviationID = lastInspectedItem.TY_S_HoursRealDeviationID,
					SubstituteAddition = lastInspectedItem.SubstituteAddition
				};
			}
			else
			{
				// Vormonat
				var previousMonth = monthEnd.AddMonths(-1);
				// Example for March: relatedDay 1 March starts on 28 or 29 February; relatedDay in
				// February, reached through a holiday, starts the day before it.
				var inspectTime = relatedDay.Month != previousMonth.Month ? monthEnd.AddDays(-1) : relatedDay.AddDays(-1);

				var prevMonthSchedule = service.S_MonthSchedules
					.FirstOrDefault(x => (x.C_ObjectID == cObjectID) && (x.BeginTime == previousMonth));
				if (prevMonthSchedule != null)
				{
					// prevMonthSchedule: Pro Objekt und Monat gibt es nur einen S_MonthSchedule

					var prevMonthZoneSchedule = service.S_ZoneSchedules
						.FirstOrDefault(x => (x.C_WorkZoneID == workZoneID) && (x.S_MonthScheduleID == prevMonthSchedule.S_MonthScheduleID) && (x.E_EmployeeID == employeeID));

					if (prevMonthZoneSchedule != null)
					{
						var m = service.S_WeekDaySchedules
							.Where(x => (x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID))
							.ToDictionary(x => (DayOfWeek)x.DayOfWeek);

						var daysOfMonth = new List<DateTime>();

						for (var day = previousMonth; day < monthEnd; day = day.AddDays(1))
						{
							daysOfMonth.Add(day);
						}

						// prevMonthZoneSchedule: Pro Objekt, Gewerk, Monat => einen gültigen S_ZoneSchedules in DB finden um die dazugehörigen S_WeekDaySchedules zu bekommen und einen S_DaySchedules Eintrag anfordern

						var selectedEvenOdd = prevMonthZoneSchedule.IsCycleEven;
						var selectedCycle = prevMonthZoneSchedule.TY_S_WeekCycleID;
						var limitationDate = prevMonthZoneSchedule.LimitationDate;
						var dischargeDate = prevMonthZoneSchedule.DischargeDate;
						var firstMondayInMonthWeekIsOdd = 0;
						if (selectedEvenOdd.HasValue)
						{
							if (selectedCycle == (short)WeekCycles.OnceInMonth)
							{
								firstMondayInMonthWeekIsOdd = daysOfMonth.First(x => (x.DayOfWeek == DayOfWeek.Monday && (x.CalendarWeekISO() % 2 == 0) == selectedEvenOdd.Value)).CalendarWeekISO();
							}
						}

						// The walk stops while workDay is still greater than previousMonth, so the
						// first day of that month is not inspected.
						for (var workDay = inspectTime; workDay > previousMonth; workDay = workDay.AddDays(-1))
						{
							var dayOfWeek = workDay.DayOfWeek;
							var calWeek = workDay.CalendarWeekISO();
							var calWeekEven = calWeek % 2 == 0;

							if (m.ContainsKey(dayOfWeek))
							{
								var wdSchedule = m[dayOfWeek];

								if ((wdSchedule.HoursTotal != null) && (wdSchedule.HoursTotal != 0))
								{
									// prüfen, ob Tag ungültig ist
									if (limitationDate != null && (workDay > limitationDate.Value.Date))
									{
										continue;
									}
									if (dischargeDate != null && (workDay > dischargeDate.Value.Date))
									{
										continue;
									}

									if (selectedCycle != null && selectedEvenOdd != null)
									{
										var outOfCycle = false;

										switch ((WeekCycles)selectedCycle)
										{
											case WeekCycles.TwoWeeks:
												{
													outOfCycle = calWeekEven != selectedEvenOdd.Value;
													break;
												}
											case WeekCycles.OnceInMonth:
												{
													outOfCycle = calWeek != firstMondayInMonthWeekIsOdd;
													break;
												}
										}

										if (outOfCycle)
										{
											continue;
										}
									}

									// Datensatz besorgen, wenn nicht vorhanden einen neuen anbieten
									dbMatching = service.S_DaySchedules.FirstOrDefault(x => (x.Date == workDay) && (x.S_ZoneScheduleID == prevMonthZoneSchedule.S_ZoneScheduleID)) ?? new S_DaySchedules();
									dbMatching.Date = workDay;
									dbMatching.HoursTarget = wdSchedule.HoursTotal;

									break;
								}
							}
						}
					}
				}
			}

			return dbMatching;
		}
	}
}
