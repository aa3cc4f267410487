/*
 * Wraps one weekday's schedule record for printing. The schedule values are passed through
 * unchanged, and IsOverNight is worked out once in the constructor. A day counts as overnight when
 * it starts in the window from 22:00 to just before midnight or before 05:00, or when it ends
 * after 22:00 or at 05:00 or earlier. IsOverNight stays false when there is no schedule, when
 * ManualAdvice is set, or when either time is missing.
 */
using System;
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    public class DayControllerItem : BindableBase
    {
        private static readonly TimeSpan N_BEGIN = TimeSpan.FromHours(22);
        /// <summary>
        /// Upper bound of the late-evening window, one millisecond short of 24 hours, so it is
        /// inclusive of the last moment of the day.
        /// </summary>
        private static readonly TimeSpan N_BEGIN_UPPER = TimeSpan.FromHours(24).Subtract(TimeSpan.FromMilliseconds(1));
        private static readonly TimeSpan N_END = TimeSpan.FromHours(5);
        private static readonly TimeSpan N_END_LOWER = TimeSpan.FromHours(0);

        public DayControllerItem(DayOfWeek dayOfWeek, S_WeekDaySchedules weekDaySchedule)
        {
            DayOfWeek = dayOfWeek;
            WeekDaySchedule = weekDaySchedule;
            Initialize();
        }

        public DayOfWeek DayOfWeek { get; private set; }
        public double? DayRate => WeekDaySchedule?.DayRate;
        public double? HoursTotal => WeekDaySchedule?.HoursTotal;
        public bool IsOverNight { get; private set; }
        public double? ManualAdvice => WeekDaySchedule?.ManualAdvice;
        public S_WeekDaySchedules WeekDaySchedule { get; private set; }
        public double? WorkBreak => WeekDaySchedule?.WorkBreak;
        public double? WorkBreakNight => WeekDaySchedule?.WorkBreakNight;
        public TimeSpan? WorkEnd => WeekDaySchedule?.WorkEnd;
        public TimeSpan? WorkStart => WeekDaySchedule?.WorkStart;

        /// <summary>
        /// Must run after WeekDaySchedule is assigned, since every check reads it.
        /// </summary>
        private void Initialize()
        {
            if (WeekDaySchedule is not null)
            {
                if (WeekDaySchedule.ManualAdvice is null)
                {
                    if (WeekDaySchedule.WorkStart is { } workStart
                        && WeekDaySchedule.WorkEnd is { } workEnd)
                    {
                        IsOverNight = IsInNightTimeBegin(workStart)
                                      || IsInNightTimeEnd(workEnd);
                    }
                }
            }
        }

        /// <summary>
        /// The 05:00 bound is exclusive here, so a start at exactly 05:00 is not night, and 22:00
        /// is inclusive. Times of 24h or more fall outside both ranges.
        /// </summary>
        private bool IsInNightTimeBegin(TimeSpan time) => (time >= N_BEGIN && time <= N_BEGIN_UPPER)
                                                     || (time >= N_END_LOWER && time < N_END);

        /// <summary>
        /// The bounds are the reverse of the start check: an end at 22:00 is not night (strict
        /// &gt;), while an end at 05:00 is (&lt;=). A 14:00–05:00 shift is therefore overnight.
        /// </summary>
        private bool IsInNightTimeEnd(TimeSpan time) => (time > N_BEGIN && time <= N_BEGIN_UPPER)
                                                     || (time >= N_END_LOWER && time <= N_END);
    }
}
