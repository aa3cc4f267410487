/*
 * Holds one editable addition entry of a day row: craft type, begin and end time, day and night
 * breaks, total hours, reason and, for substitutions, the source zone schedule. These are kept as
 * strings for binding, and each setter normalizes its text and re-suggests total hours. The
 * constructor runs RejectChanges to load the values from the S_DayAdditionDetails entity, or to
 * clear them when there is none. AcceptChanges writes the parsed values back, creating the entity
 * in the data context and the month result on first save. DeleteDetail removes it and keeps the
 * "VT" numbers in the source day's HoursReason in step.
 */
#region Using Directives

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
	/// <seealso cref="BindableBase" />
	public class AdditionDetailItem : BindableBase
	{
		#region Fields

		private const bool ENABLE_SHORTENINGS = false;

		private string _beginTime;
		private string _endTime;
		private string _hoursTotal;
		private string _reason;
		private S_CraftTypes _selectedCraftType;
		private SubstituteZoneItem _selectedSubstituteItem;
		private string _workBreak;
		private string _workBreakNight;

		#endregion

		#region Public Properties

		/// <summary>
		/// Comes from the owner three Parent levels up, so Parent must be set before any access,
		/// including the one in the constructor's RejectChanges call.
		/// </summary>
		public IList<S_CraftTypes> CraftTypes => Parent.Parent.Parent.CraftTypes;

		public int CurrentUserID => Parent.CurrentUserID;

		public string SelectedCraftTypeDisplayName => SelectedCraftType?.ShortName;

		/// <summary>
		/// Rebuilt on every get; it leaves out the zone schedule this day row belongs to, so a row
		/// cannot name its own schedule as substitution source.
		/// </summary>
		public List<SubstituteZoneItem> SubstituteZoneItems => Parent.Parent.Parent.SubstituteZoneItems.Values.Where(x => x.S_ZoneScheduleID != Parent.Parent.ZoneSchedule.S_ZoneScheduleID).ToList();


		/// <summary>
		/// Initializes a new instance of the <see cref="AdditionDetailItem"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="child">The child.</param>
		public AdditionDetailItem(DayRowItem parent, S_DayAdditionDetails child, bool isSubstitution)
		{
			Parent = parent;
			Child = child;
			IsSubstitution = isSubstitution;
			// Runs after Parent, Child and IsSubstitution are set, because RejectChanges reads all
			// three.
			Initialize();
		}

		#endregion

		#region Further Properties

		public string BeginTime { get => _beginTime; set { _beginTime = value; OnBeginTimeChanged(); RaisePropertyChanged(); } }
		public S_DayAdditionDetails Child { get; private set; }
		public DelegateCommand DeleteDetailCommand { get; set; }
		public string EndTime { get => _endTime; set { _endTime = value; OnEndTimeChanged(); RaisePropertyChanged(); } }
		public bool HasChanges
		{
			// Before the first save, any non-null field counts as a change; after that, each
			// parsed field is compared with the entity.
			get
			{
				// Combination has changed -> child necessary
				if (Child == null && RequiresChild)
				{
					return true;
				}

				// Child property has changed
				if (Child != null)
				{
					return
						Child.S_CraftTypeID != S_CraftTypeID
						|| Child.BeginTime != PrimitiveConversions.Get24HTimeSpanFromString(BeginTime)
						|| Child.EndTime != PrimitiveConversions.Get24HTimeSpanFromString(EndTime)
						|| !Equals(Child.WorkBreak, PrimitiveConversions.GetDoubleFromString(WorkBreak))
						|| !Equals(Child.WorkBreakNight, PrimitiveConversions.GetDoubleFromString(WorkBreakNight))
						|| !Equals(Child.HoursTotal, PrimitiveConversions.GetDoubleFromString(HoursTotal))
						|| Child.Reason != Reason
						|| Child.S_ZoneScheduleID != SelectedSubstituteItem?.S_ZoneScheduleID;
				}

				// Nothing selected at all -> No entry necessary
				return false;
			}
		}
		public bool HasToBeApproved
		{
			get
			{
				// True only when an entity exists, the current user may approve, its last update
				// came from a different user, and it was never approved or was updated at least
				// one second after approval.
				if (Child != null && Parent.Parent.Parent.CanApprove())
				{
					if (Child.H_LastUpdate != null)
					{
						if (Child.H_LastUpdateTokenID != null)
						{
							if (Child.H_LastUpdateTokenID != CurrentUserID)
							{
								return Child.H_ApprovalDate == null
									|| (Child.H_LastUpdate.Value - Child.H_ApprovalDate.Value).TotalSeconds >= 1;
							}
						}
					}
				}
				return false;
			}
		}
		public string HoursTotal
		{
			get => _hoursTotal;
			// While begin and end yield a suggestion, only a value equal to it is stored and any
			// other value leaves the old one. Free entry is accepted only when no suggestion
			// exists.
			set
			{
				var suggestedValue = SuggestHours();
				if (suggestedValue != null)
				{
					if (value == suggestedValue)
					{
						_hoursTotal = value;
					}
				}
				else
				{
					_hoursTotal = value;
				}
				// Runs even when the value was not taken, so the stored text is reformatted either
				// way.
				OnHoursTotalChanged(); RaisePropertyChanged();
			}
		}
		public bool IsSubstitution { get; }
		public DayRowItem Parent { get; }
		public string Reason { get => _reason; set { _reason = value; RaisePropertyChanged(); } }
		public Action<AdditionDetailItem> RemoveAction { get; set; }

		/// <summary>
		/// Determines whether this instance requires child.
		/// </summary>
		public bool RequiresChild => SelectedCraftType != null || BeginTime != null || EndTime != null || WorkBreak != null || WorkBreakNight != null || HoursTotal != null || Reason != null || SelectedSubstituteItem != null;
		/// <summary>
		/// Kept in step by the SelectedCraftType setter; null when no craft type is chosen.
		/// </summary>
		public int? S_CraftTypeID { get; set; }
		public S_CraftTypes SelectedCraftType
		{
			get => _selectedCraftType;
			set
			{
				_selectedCraftType = value;
				if (value == null)
				{
					S_CraftTypeID = null;
				}
				else
				{
					S_CraftTypeID = value.S_CraftTypeID;
				}
				RaisePropertyChanged();
				// SelectedCraftTypeDisplayName is derived from this property, so its change is
				// raised explicitly.
				RaisePropertyChanged("SelectedCraftTypeDisplayName");
			}
		}
		public SubstituteZoneItem SelectedSubstituteItem { get => _selectedSubstituteItem; set { _selectedSubstituteItem = value; OnSubstituteItemChanged(); RaisePropertyChanged(); } }
		public string WorkBreak { get => _workBreak; set { _workBreak = value; OnWorkBreakChanged(); RaisePropertyChanged(); } }
		public string WorkBreakNight { get => _workBreakNight; set { _workBreakNight = value; OnWorkBreakNightChanged(); RaisePropertyChanged(); } }
		public void ApplyShortenings()
		{
		}
		#endregion

		#region Further Methods

		public void AcceptChanges()
		{
			// Without changes nothing is written, and the last-update stamp stays as it is.
			if (HasChanges)
			{
				if (Child == null)
				{
					// The day-level entity must exist first, because the new detail is linked to
					// Parent.Child.
					if (Parent.Child == null)
					{
						Parent.AssureChildExists();
					}
					Child = new S_DayAdditionDetails
					{
						S_DaySchedule = Parent.Child,
						IsSubstitution = IsSubstitution,
						H_Created = DateTime.Now,
						H_CreatedTokenID = Parent.Parent.Parent.CurrentUserToken
					};
					// The new entity goes into both the data context and the month result, and
					// DeleteDetail removes unsaved ones from both.
					Parent.Parent.Parent.DataService.Context.S_DayAdditionDetails.Add(Child);
					Parent.Parent.Parent.MonthScheduleResult.S_DayAdditionDetails.Add(Child);


				}

				var beginTime24 = PrimitiveConversions.Get24HTimeSpanFromString(BeginTime);
				var endTime24 = PrimitiveConversions.Get24HTimeSpanFromString(EndTime);
				var additionDetailsWB = PrimitiveConversions.GetDoubleFromString(WorkBreak);
				var additionDetailsWBN = PrimitiveConversions.GetDoubleFromString(WorkBreakNight);
				var additionDetailsHT = PrimitiveConversions.GetDoubleFromString(HoursTotal);

				// Each field is assigned only when it differs from the parsed UI value.
				if (Child.S_CraftTypeID != SelectedCraftType?.S_CraftTypeID)
				{
					Child.S_CraftTypeID = SelectedCraftType?.S_CraftTypeID;
				}
				if (Child.BeginTime != beginTime24)
				{
					Child.BeginTime = beginTime24;
				}
				if (Child.EndTime != endTime24)
				{
					Child.EndTime = endTime24;
				}
				if (!Equals(Child.WorkBreak, additionDetailsWB))
				{
					Child.WorkBreak = additionDetailsWB;
				}
				if (!Equals(Child.WorkBreakNight, additionDetailsWBN))
				{
					Child.WorkBreakNight = additionDetailsWBN;
				}
				if (!Equals(Child.HoursTotal, additionDetailsHT))
				{
					Child.HoursTotal = additionDetailsHT;
				}
				if (Child.Reason != Reason)
				{
					Child.Reason = Reason;
				}
				if (Child.S_ZoneScheduleID != SelectedSubstituteItem?.S_ZoneScheduleID)
				{
					Child.S_ZoneScheduleID = SelectedSubstituteItem?.S_ZoneScheduleID;
				}

				if (IsSubstitution)
				{
					// A substitution saved without a craft type gets the first craft type that is
					// active and marked as substitution. SelectedCraftType is then resynced from
					// CraftTypes, or set to null if none matches.
					if (Child.S_CraftTypeID == null)
					{
						Child.S_CraftTypeID = Parent.Parent.Parent.DataService.DataRepository.S_CraftTypes.Values.FirstOrDefault(x => x.IsActive == true && x.IsSubstitution == true)?.S_CraftTypeID;
						SelectedCraftType = CraftTypes.FirstOrDefault(x => x.S_CraftTypeID == Child.S_CraftTypeID);
					}
				}

				// Stamping the updating user here is what HasToBeApproved later compares with the
				// current user and the approval date.
				Child.H_LastUpdate = DateTime.Now;
				Child.H_LastUpdateTokenID = Parent.CurrentUserID;
			}
		}

		public void Approve()
		{
			Approve(DateTime.Now, Parent.CurrentUserID);
		}

		/// <summary>
		/// Approves the last version.
		/// </summary>
		public void Approve(DateTime approvalTime, int approvalToken)
		{
			if (Child != null)
			{
				Child.H_ApprovalTokenID = approvalToken;
				Child.H_ApprovalDate = approvalTime;
				// Raised because HasToBeApproved depends on the approval date just set.
				RaisePropertyChanged("HasToBeApproved");
			}
		}

		/// <summary>
		/// Assures the vt in hours reason of vt sources.
		/// </summary>
		public void AssureVtInHoursReasonOfVtSources()
		{
			// Only details with a source zone schedule touch the source day.
			if (SelectedSubstituteItem == null) return;

			var vtDay = GetVtDay();
			if (vtDay != null)
			{
				var nr = Parent.Parent.Child.Number;
				if (string.IsNullOrWhiteSpace(vtDay.HoursReason))
				{
					// An empty reason becomes, for example, "VT 12" when this row's schedule
					// number is 12.
					vtDay.HoursReason = string.Format("VT {0}", nr);
				}
				else
				{
					var vts = DayRowItem.ResolveVt(vtDay.HoursReason);
					// A reason from which ResolveVt reads no numbers is left unchanged instead of
					// being overwritten.
					if (vts.Any())
					{
						vts.Add(nr);
						vtDay.HoursReason = DayRowItem.RebuildVts(vts);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the detail.
		/// </summary>
		public void DeleteDetail()
		{
			// Refreshes the parent sums and removes the source VT number, then lets the owner drop
			// this item through the optional callback.
			DeleteDetail(true, true);
			RemoveAction?.Invoke(this);
		}

		/// <param name="refresh">if set to <c>true</c> [refresh].</param>
		public void DeleteDetail(bool refresh, bool removeSourceVt)
		{
			// Only entities with a database ID (> 0) need deleting when changes are accepted; new
			// unsaved ones leave the context and the month result with the item.
			if (Child?.S_DayAdditionDetailID > 0)
			{
				Parent.DeleteDetailOnAcceptChanges(Child);
			}
			else if (Child != null)
			{
				Parent.Parent.Parent.DataService.Context.S_DayAdditionDetails.Remove(Child);
				Parent.Parent.Parent.MonthScheduleResult.S_DayAdditionDetails.Remove(Child);
			}
			Parent.AdditionDetailItems.Remove(this);

			// Undoes AssureVtInHoursReasonOfVtSources. With entries 12 and 15, removing 12 leaves
			// 15 rebuilt. Removing the last one leaves an empty string.
			if (removeSourceVt && IsSubstitution && SelectedSubstituteItem != null)
			{
				var vtDay = GetVtDay();
				if (!string.IsNullOrWhiteSpace(vtDay?.HoursReason))
				{
					var vts = DayRowItem.ResolveVt(vtDay.HoursReason);
					var nr = Parent.Parent.Child.Number;
					if (vts.Contains(nr))
					{
						vts.Remove(nr);
						vtDay.HoursReason = vts.Any() ? DayRowItem.RebuildVts(vts) : "";
					}
				}
			}

			if (refresh)
			{
				// Skipping refresh leaves the parent's addition sum and craft type details stale
				// until the caller refreshes them.
				Parent.RefreshAdditionSumFromAdditionDetails();
				Parent.OnRefreshCraftTypeDetails();

				if (IsSubstitution)
				{
					Parent.RefreshCustomSubstituteReason();
				}
			}
		}

		/// <summary>
		/// Gets the vt day.
		/// </summary>
		private DayRowItem GetVtDay()
		{
			// The source day is found only by day of month within the source schedule. Null is
			// returned if that schedule is not loaded.
			var vtSource = Parent.Parent.Parent.ZoneSchedules.FirstOrDefault(x => x.ZoneSchedule.S_ZoneScheduleID == SelectedSubstituteItem.S_ZoneScheduleID);
			if (vtSource == null) return null;
			return vtSource.DayRows.FirstOrDefault(x => x.Day.Day == Parent.Day.Day);
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
			// The command binds the parameterless overload, so deleting from the UI also refreshes
			// and invokes RemoveAction.
			DeleteDetailCommand = new DelegateCommand(DeleteDetail);

			RejectChanges();
		}

		private void OnBeginTimeChanged()
		{
			// The backing field is written directly, so re-setting the property does not recurse
			// into this handler.
			var beginTimeSpan = PrimitiveConversions.Get24HTimeSpanFromString(BeginTime);
			_beginTime = PrimitiveConversions.GetStringFrom24HTimeSpan(beginTimeSpan, "HH:mm");
			RaisePropertyChanged("OnBeginTimeChanged");
			// Every time or break change replaces HoursTotal with a fresh suggestion.
			HoursTotal = SuggestHours();
		}

		private void OnEndTimeChanged()
		{
			var endTimeSpan = PrimitiveConversions.Get24HTimeSpanFromString(EndTime);
			_endTime = PrimitiveConversions.GetStringFrom24HTimeSpan(endTimeSpan, "HH:mm");
			RaisePropertyChanged("OnEndTimeChanged");
			HoursTotal = SuggestHours();
		}

		private void OnHoursTotalChanged()
		{
			var hoursTotal = PrimitiveConversions.GetDoubleFromString(HoursTotal);
			_hoursTotal = PrimitiveConversions.GetStringFromDouble(hoursTotal);
			RaisePropertyChanged("OnHoursTotalChanged");
		}

		private void OnSubstituteItemChanged()
		{
		}

		private void OnWorkBreakChanged()
		{
			var workBreak = PrimitiveConversions.GetDoubleFromString(WorkBreak);
			_workBreak = PrimitiveConversions.GetStringFromDouble(workBreak);
			RaisePropertyChanged("OnWorkBreakChanged");
			HoursTotal = SuggestHours();
		}

		private void OnWorkBreakNightChanged()
		{
			var workBreakNight = PrimitiveConversions.GetDoubleFromString(WorkBreakNight);
			_workBreakNight = PrimitiveConversions.GetStringFromDouble(workBreakNight);
			RaisePropertyChanged("OnWorkBreakNightChanged");
			HoursTotal = SuggestHours();
		}

		/// <summary>
		/// Assigning through the setters runs their normalizers, so the loaded text is formatted
		/// the same way as user input.
		/// </summary>
		public void RejectChanges()
		{
			if (Child != null)
			{
				SelectedCraftType = CraftTypes.FirstOrDefault(x => x.S_CraftTypeID == Child.S_CraftTypeID);
				BeginTime = PrimitiveConversions.GetStringFrom24HTimeSpan(Child.BeginTime, "HH:mm");
				EndTime = PrimitiveConversions.GetStringFrom24HTimeSpan(Child.EndTime, "HH:mm");
				WorkBreak = PrimitiveConversions.GetStringFromDouble(Child.WorkBreak);
				WorkBreakNight = PrimitiveConversions.GetStringFromDouble(Child.WorkBreakNight);
				HoursTotal = PrimitiveConversions.GetStringFromDouble(Child.HoursTotal);
				Reason = Child.Reason;
				// Only substitutions restore the source item, and only when its ID is a key in the
				// owner's SubstituteZoneItems. Any other case gives null.
				SelectedSubstituteItem = IsSubstitution && Child.S_ZoneScheduleID != null && Parent.Parent.Parent.SubstituteZoneItems.ContainsKey(Child.S_ZoneScheduleID.Value) ? Parent.Parent.Parent.SubstituteZoneItems[Child.S_ZoneScheduleID.Value] : null;

			}
			else
			{
				SelectedCraftType = null;
				BeginTime = null;
				EndTime = null;
				WorkBreak = null;
				WorkBreakNight = null;
				HoursTotal = null;
				Reason = null;
				SelectedSubstituteItem = null;
			}
		}

		/// <summary>
		/// Suggests the hours.
		/// </summary>
		public string SuggestHours()
		{
			var startTime = PrimitiveConversions.Get24HTimeSpanFromString(BeginTime);
			var endTime = PrimitiveConversions.Get24HTimeSpanFromString(EndTime);
			var workBreakNight = PrimitiveConversions.GetDoubleFromString(WorkBreakNight);
			var workBreak = PrimitiveConversions.GetDoubleFromString(WorkBreak);

			double? suggestedHours = null;
			double? hoursExceptNights = null;
			// Both times are needed; with either missing, null is passed to the formatter.
			if (startTime.HasValue && endTime.HasValue)
			{
				hoursExceptNights = Calculations.GetHoursExceptNightTime(startTime, endTime);

				if (hoursExceptNights.HasValue && workBreak != null)
				{
					// The break is subtracted from the hours outside night time, floored at zero.
					// A 2-hour break against 1.5 hours gives 0.
					hoursExceptNights = Math.Max(0, (double)(hoursExceptNights - workBreak));
				}

				var hoursInNights = Calculations.GetHoursInNightTime(startTime, endTime);

				if (hoursInNights.HasValue && workBreakNight != null)
				{
					hoursInNights = Math.Max(0, (double)(hoursInNights - workBreakNight));
				}

				// Example: 5.333 hours outside night and none at night, minus a 0.5 break, gives
				// 4.833, rounded below to 4.83.
				var hoursTotal = (hoursExceptNights ?? 0) + (hoursInNights ?? 0);

				// A total of zero suggests nothing, so HoursTotal stays freely editable.
				if (hoursTotal > 0)
				{
					suggestedHours = Math.Round(hoursTotal, 2, MidpointRounding.AwayFromZero);
				}
			}
			return PrimitiveConversions.GetStringFromDouble(suggestedHours);
		}
		#endregion
	}
}
