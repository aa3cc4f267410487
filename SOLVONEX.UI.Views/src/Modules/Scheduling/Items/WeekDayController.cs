/*
 * Edits one weekday's schedule values for a S_WeekDaySchedules entity, which may be null, as text
 * fields. The constructor loads the text through RejectChanges while IsInitialized is still false,
 * so the change hooks do nothing during loading. Once initialised, each setter first runs its
 * hook. The hook can normalise the text, notify Parent.Parent, refresh the matching row in
 * Parent.WeekRows and recompute RequireChild; then the setter raises its own notification.
 * AcceptChanges first creates the entity when input needs one, then writes the parsed values back
 * and stamps the update time and user token.
 */
using Prism.Mvvm;
using Prism.Commands;
using Prism.Events;
using System;
using System.Globalization;
using SOLVONEX.UI.Controls.Helper;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    public class WeekDayController : ChildViewModel<ZoneScheduleSettingsViewVM, S_WeekDaySchedules>
    {
        #region Constructors

        /// <summary>
        /// The base constructor keeps parent and child. A null child is allowed: RejectChanges then
        /// clears every field and leaves RequireChild false.
        /// </summary>
        public WeekDayController(ZoneScheduleSettingsViewVM parent, S_WeekDaySchedules child, DayOfWeek dayOfWeek)
            : base(parent, child)
        {
            DayOfWeek = dayOfWeek;

            Initialize();
        }

        #endregion

        /// <summary>
        /// Cast to Int16 when AssureChildExists creates a new entity, and passed to the week row
        /// refreshes.
        /// </summary>
        public DayOfWeek DayOfWeek { get; private set; }

        /// <summary>
        /// DayRate and HoursTotal keep the text exactly as typed. Unlike the other numeric fields
        /// they are not normalised and do not call OnWeekScheduleChanged.
        /// </summary>
        public string DayRate
        {
            get { return _dayRate; }
            set
            {
                _dayRate = value;

                OnDayRateChanged();
                RaisePropertyChanged("DayRate");
            }
        }

        public string HoursTotal
        {
            get { return _hoursTotal; }
            set
            {
                _hoursTotal = value;

                OnHoursTotalChanged();
                RaisePropertyChanged("HoursTotal");
            }
        }

        /// <summary>
        /// False while the constructor runs RejectChanges, so the hooks, SetChildRequired and
        /// AssureChildExists skip all their work until loading is done.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Only raises a notification. RejectChanges and AcceptChanges neither load nor store this
        /// value.
        /// </summary>
        public bool IsOverNight
        {
            get { return _isOverNight; }
            set
            {
                _isOverNight = value;
                RaisePropertyChanged("IsOverNight");
            }
        }

        /// <summary>
        /// OnManualAdviceChanged can rewrite _manualAdvice through its ref parameter before the
        /// notification below, so bindings read the normalised text.
        /// </summary>
        public string ManualAdvice
        {
            get { return _manualAdvice; }
            set
            {
                _manualAdvice = value;

                OnManualAdviceChanged();
                RaisePropertyChanged("ManualAdvice");
            }
        }

        /// <summary>
        /// Set by SetChildRequired when any field has text. AcceptChanges reads it to decide
        /// whether a missing entity has to be created.
        /// </summary>
        public bool RequireChild { get; set; }

        public string WorkBreak
        {
            get
            { return _workBreak; }
            set
            {
                _workBreak = value;

                OnWorkBreakChanged();
                RaisePropertyChanged("WorkBreak");
            }
        }

        public string WorkBreakNight
        {
            get { return _workBreakNight; }
            set
            {
                _workBreakNight = value;

                OnWorkBreakNightChanged();
                RaisePropertyChanged("WorkBreakNight");
            }
        }

        public string WorkEnd
        {
            get { return _workEnd; }
            set
            {
                _workEnd = value;

                OnWorkEndChanged();
                RaisePropertyChanged("WorkEnd");
            }
        }

        public string WorkStart
        {
            get { return _workStart; }
            set
            {
                _workStart = value;

                OnWorkStartChanged();
                RaisePropertyChanged("WorkStart");
            }
        }

        /// <summary>
        /// The entity is created before HasChanges runs because HasChanges returns false when Child
        /// is null. With a null Child and every field blank, nothing happens.
        /// </summary>
        public void AcceptChanges()
        {
            if (RequireChild && Child == null)
                AssureChildExists();

            if (HasChanges())
            {
                // The text is parsed the same way as in HasChanges, so the writes below match the
                // comparison that allowed them.
                double? hoursTotal = hoursTotal = PrimitiveConversions.GetDoubleFromString(HoursTotal);
                double? manualAdvice = manualAdvice = PrimitiveConversions.GetDoubleFromString(ManualAdvice);
                double? dayRate = dayRate = PrimitiveConversions.GetDoubleFromString(DayRate);
                TimeSpan? workStart = PrimitiveConversions.Get24HTimeSpanFromString(WorkStart);
                TimeSpan? workEnd = PrimitiveConversions.Get24HTimeSpanFromString(WorkEnd);
                double? workBreak = PrimitiveConversions.GetDoubleFromString(WorkBreak);
                double? workBreakNight = PrimitiveConversions.GetDoubleFromString(WorkBreakNight);

                // Each column is assigned only when its value differs, so unchanged columns are
                // not set on the entity.
                if (Child.HoursTotal != hoursTotal)
                    Child.HoursTotal = hoursTotal;

                if(Child.ManualAdvice != manualAdvice)
                    Child.ManualAdvice = manualAdvice;

                if(Child.DayRate != dayRate)
                    Child.DayRate = dayRate;

                if(Child.WorkStart != workStart)
                    Child.WorkStart = workStart;

                if(Child.WorkEnd != workEnd)
                    Child.WorkEnd = workEnd;

                if(Child.WorkBreak != workBreak)
                    Child.WorkBreak = workBreak;

                if(Child.WorkBreakNight != workBreakNight)
                    Child.WorkBreakNight = workBreakNight;

                // The stamps are written whenever HasChanges saw at least one difference, even if
                // only a single field changed.
                Child.H_LastUpdate = DateTime.Now;
                Child.H_LastUpdateTokenID = Parent.Parent.Parent.CurrentUserToken;

            }

        }

        /// <summary>
        /// Creates the entity only after initialisation and only when none exists. It links the
        /// entity to Parent.Parent.ZoneSchedule with the controller's weekday, then adds it to both
        /// the data context's set and the month result's list.
        /// </summary>
        private void AssureChildExists()
        {
            if (IsInitialized)
            {
                if (Child == null)
                {
                    Child = new S_WeekDaySchedules()
                    {
                        S_ZoneSchedule = Parent.Parent.ZoneSchedule,
                        DayOfWeek = (Int16)DayOfWeek,
                        H_Created = DateTime.Now,
                        H_CreatedTokenID = Parent.Parent.Parent.CurrentUserToken,
                    };

                    Parent.Parent.Parent.DataService.Context.S_WeekDaySchedules.Add(Child);

                    Parent.Parent.Parent.MonthScheduleResult.S_WeekDaySchedules.Add(Child);

                }

            }

        }

        #region Private

        #region Private Fields

        private string _dayRate;
        private string _hoursTotal;
        private bool _isOverNight;
        private string _manualAdvice;
        private string _workBreak;
        private string _workBreakNight;
        private string _workEnd;
        private string _workStart;

        #endregion

        /// <summary>
        /// Returns true when any of the seven parsed values differs from the entity. Nullable
        /// comparisons count null against null as equal, so a blank field over an empty column is
        /// not a change. With no entity it always returns false.
        /// </summary>
        private bool HasChanges()
        {
            if (Child != null)
            {
                double? hoursTotal = PrimitiveConversions.GetDoubleFromString(HoursTotal);
                double? manualAdvice = PrimitiveConversions.GetDoubleFromString(ManualAdvice);
                double? dayRate = PrimitiveConversions.GetDoubleFromString(DayRate);
                TimeSpan? schedStart = PrimitiveConversions.Get24HTimeSpanFromString(WorkStart);
                TimeSpan? schedEnd = PrimitiveConversions.Get24HTimeSpanFromString(WorkEnd);
                double? workBreak = PrimitiveConversions.GetDoubleFromString(WorkBreak);
                double? workBreakNight = PrimitiveConversions.GetDoubleFromString(WorkBreakNight);

                if (Child.HoursTotal == hoursTotal &&
                    Child.ManualAdvice == manualAdvice &&
                    Child.DayRate == dayRate &&
                    Child.WorkStart == schedStart &&
                    Child.WorkEnd == schedEnd &&
                    Child.WorkBreak == workBreak &&
                    Child.WorkBreakNight == workBreakNight)
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// RejectChanges runs before IsInitialized is set, so loading triggers no refreshes, no
        /// parent notifications and no RequireChild update.
        /// </summary>
        private void Initialize()
        {
            RejectChanges();

            IsInitialized = true;
        }

        /// <summary>
        /// WeekRows is indexed by field: 0 hours total, 1 manual advice, 2 day rate, 3 start, 4
        /// end, 5 break, 6 night break. This hook refreshes only this weekday's column in row 2.
        /// </summary>
        protected virtual void OnDayRateChanged()
        {
            if (IsInitialized)
            {
                Parent.WeekRows[2].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        protected virtual void OnHoursTotalChanged()
        {
            if (IsInitialized)
            {
                Parent.WeekRows[0].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        /// <summary>
        /// The order matters: normalising comes first, so OnWeekScheduleChanged and the row 1
        /// refresh see the cleaned value and not the raw input.
        /// </summary>
        protected virtual void OnManualAdviceChanged()
        {
            if (IsInitialized)
            {
                ValidateFloatInput(ManualAdvice, ref _manualAdvice, WeekRowType.ManualAdvice);

                Parent.Parent.OnWeekScheduleChanged(this, true);

                Parent.WeekRows[1].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        protected virtual void OnWorkBreakChanged()
        {
            if (IsInitialized)
            {

                ValidateFloatInput(WorkBreak, ref _workBreak, WeekRowType.WorkBreak);

                Parent.Parent.OnWeekScheduleChanged(this, true);

                Parent.WeekRows[5].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        protected virtual void OnWorkBreakNightChanged()
        {
            if (IsInitialized)
            {
                ValidateFloatInput(WorkBreakNight, ref _workBreakNight, WeekRowType.WorkBreakNight);

                Parent.Parent.OnWeekScheduleChanged(this, true);

                Parent.WeekRows[6].Refresh(DayOfWeek);
                SetChildRequired();

            }
        }

        /// <summary>
        /// The end time is normalised to "HH:mm" before the parent is told and row 4 is refreshed.
        /// </summary>
        protected virtual void OnWorkEndChanged()
        {
            if (IsInitialized)
            {
                ValidateTimeInput(WorkEnd, ref _workEnd, WeekRowType.WorkEnd);

                Parent.Parent.OnWeekScheduleChanged(this, true);

                Parent.WeekRows[4].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        protected virtual void OnWorkStartChanged()
        {
            if (IsInitialized)
            {
                ValidateTimeInput(WorkStart, ref _workStart, WeekRowType.WorkStart);

                Parent.Parent.OnWeekScheduleChanged(this, true);

                Parent.WeekRows[3].Refresh(DayOfWeek);
                SetChildRequired();
            }
        }

        /// <summary>
        /// Reloads all seven fields from the entity and discards any edits. After initialisation
        /// each assignment runs its hook, so the rows are refreshed and RequireChild is recomputed
        /// as well. Times are shown in "HH:mm" format; with no entity every field becomes null.
        /// </summary>
        public void RejectChanges()
        {
            if (Child != null)
            {
                HoursTotal = PrimitiveConversions.GetStringFromDouble(Child.HoursTotal);
                ManualAdvice = PrimitiveConversions.GetStringFromDouble(Child.ManualAdvice);
                DayRate = PrimitiveConversions.GetStringFromDouble(Child.DayRate);
                WorkStart = PrimitiveConversions.GetStringFrom24HTimeSpan(Child.WorkStart, "HH:mm");
                WorkEnd = PrimitiveConversions.GetStringFrom24HTimeSpan(Child.WorkEnd, "HH:mm");
                WorkBreak = PrimitiveConversions.GetStringFromDouble(Child.WorkBreak);
                WorkBreakNight = PrimitiveConversions.GetStringFromDouble(Child.WorkBreakNight);
            }
            else
            {
                HoursTotal = null;
                ManualAdvice = null;
                DayRate = null;
                WorkStart = null;
                WorkEnd = null;
                WorkBreak = null;
                WorkBreakNight = null;
            }
        }

        /// <summary>
        /// Any field with non-blank text makes an entity necessary. For example, only WorkStart
        /// "08:00" sets true, and clearing every field sets false again. This does not remove an
        /// entity that already exists.
        /// </summary>
        private void SetChildRequired()
        {
            if (IsInitialized)
            {
                if (!String.IsNullOrWhiteSpace(HoursTotal) ||
                    !String.IsNullOrWhiteSpace(ManualAdvice) ||
                    !String.IsNullOrWhiteSpace(DayRate) ||
                    !String.IsNullOrWhiteSpace(WorkStart) ||
                    !String.IsNullOrWhiteSpace(WorkEnd) ||
                    !String.IsNullOrWhiteSpace(WorkBreak) ||
                    !String.IsNullOrWhiteSpace(WorkBreakNight))
                {
                    RequireChild = true;
                }
                else
                {
                    RequireChild = false;
                }
            }

        }

        /// <summary>
        /// Parses the input as a float and writes it back as a CurrentUICulture string, or as null
        /// when parsing gives no value, which clears the field. It writes the backing field
        /// directly, so the property setter and its hook are not entered again.
        /// </summary>
        private void ValidateFloatInput(string input, ref string target, WeekRowType rowType)
        {
            string outputString;

            float? val = PrimitiveConversions.GetFloatFromString(input);

            if (val.HasValue)
                outputString = val.Value.ToString(CultureInfo.CurrentUICulture);

            else
                outputString = null;

            if (outputString != target)
            {
                target = outputString;
                // The WeekRowType member's name serves as the property name, so it must match the
                // property that owns the target field. The notification fires only when the
                // normalised text differs from what was stored.
                RaisePropertyChanged(rowType.ToString());
            }

        }

        /// <summary>
        /// Works like ValidateFloatInput for times: the input goes through a 24-hour TimeSpan and
        /// back to "HH:mm", and input that gives no TimeSpan clears the field.
        /// </summary>
        private void ValidateTimeInput(string input, ref string target, WeekRowType rowType)
        {
            // Read
            TimeSpan? timeSpan = PrimitiveConversions.Get24HTimeSpanFromString(input);

            string outputString = null;

            if (timeSpan != null)
            {
                outputString = PrimitiveConversions.GetStringFrom24HTimeSpan(new TimeSpan?(timeSpan.Value), "HH:mm");
            }

            if (target != outputString)
            {
                target = outputString;

                RaisePropertyChanged(rowType.ToString());

            }

        }

        #endregion

    }
}
