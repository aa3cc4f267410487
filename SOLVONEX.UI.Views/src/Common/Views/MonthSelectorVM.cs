/*
 * Holds the selected month and year for a month picker, loads the last choice from
 * ISettingsService at runtime, writes changes back and raises MonthChanged or YearChanged.
 * IsInitialized gates those side effects: it stays false during Initialize and while NextMonth or
 * PreviousMonth set the year. As a result, a step across a year boundary writes settings once,
 * with month and year both current, and raises only MonthChanged. Years lists consecutive years
 * and grows at either end when stepping or a stored year leaves the range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Controls.Helper;

namespace SOLVONEX.UI.Views.Common.Views
{
    public class MonthSelectorVM : BindableBase
    {
        private MonthItem _selectedMonth;
        private short _selectedYear;

        public MonthSelectorVM()
            : this(true)
        {
        }
        public MonthSelectorVM(bool overrideSettings)
        {
            OverrideSettings = overrideSettings;

            Initialize();
        }
        public DateTime FirstDayOfMonth
        {
            // With no month selected, January is used; a year of 0 makes the DateTime constructor
            // throw.
            get { return new DateTime(_selectedYear, _selectedMonth?.Month ?? 1, 1); }
        }
        public bool IsInitialized { get; private set; }
        public bool IsMonthSelected
        {
            get { return SelectedMonth != null && SelectedYear != default(short); }
        }

        public DateTime LastDayOfMonth
        {
            get
            {
                var date = FirstDayOfMonth;
                date = date.AddMonths(1);
                // For March 2024: 2024-03-01 plus one month is 2024-04-01, minus one millisecond
                // gives 2024-03-31 23:59:59.999.
                return date.AddMilliseconds(-1);
            }
        }
        public IList<MonthItem> Months { get; private set; }
        public DelegateCommand NextMonthCommand { get; private set; }
        public bool OverrideSettings { get; set; }
        public DelegateCommand PreviousMonthCommand { get; private set; }

        public MonthItem SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                _selectedMonth = value;
                OnSelectedMonthChanged();
                RaisePropertyChanged("SelectedMonth");
            }
        }

        public short SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                _selectedYear = value;
                OnSelectedYearChanged();
                RaisePropertyChanged("SelectedYear");
            }
        }
        public ISettingsService Settings { get; private set; }
        public ObservableCollection<short> Years { get; private set; }
        private void Initialize()
        {
            NextMonthCommand = new DelegateCommand(NextMonth);
            PreviousMonthCommand = new DelegateCommand(PreviousMonth);
            Months = new List<MonthItem>(MonthItem.GetMonths());
            // Consecutive years from 2012 through the current year, so a current year of 2015
            // gives a count of 4: 2012 to 2015.
            Years = new ObservableCollection<short>(Enumerable.Range(2012, DateTime.Now.Year - 2012 + 1).Select(x => (short)x));

            short lastMonth = default(short);
            short lastYear = default(short);

            // Settings stays null at design time, so all later settings access also checks runtime
            // mode.
            if (DesignTimeHelper.IsInRuntimeMode)
            {
                Settings = ServiceLocator.Current.GetInstance<ISettingsService>();
                lastMonth = Settings.LastMonth;
                lastYear = Settings.LastYear;
            }

            // Both stored values must be nonzero; otherwise the current month and year are
            // selected.
            if (lastMonth != default(short) && lastYear != default(short))
            {
                // FirstOrDefault leaves the month null when the stored number is outside 1 to 12.
                SelectedMonth = Months.FirstOrDefault(x => x.Month == lastMonth);
                if (!Years.Contains(lastYear))
                {
                    // The range has no gaps, so a missing year lies before the first entry or
                    // after the last, and the list stays ascending.
                    if (lastYear < Years[0])
                    {
                        Years.Insert(0, lastYear);
                    }
                    else
                    {
                        Years.Add(lastYear);
                    }
                }
                // Set while IsInitialized is still false, so no event fires and the stored values
                // are not written back.
                SelectedYear = lastYear;
            }
            else
            {
                SelectedYear = (short)DateTime.Now.Year;
                // Months is in month order, so index Month − 1 picks the current month.
                SelectedMonth = Months[DateTime.Now.Month - 1];
            }
            // From here on every month or year change writes settings and raises its event.
            IsInitialized = true;
        }

        public void NextMonth()
        {
            if (SelectedMonth != null)
            {
                IsInitialized = false;
                var nextMonth = SelectedMonth.Month;
                var nextYear = SelectedYear;

                // December wraps to January of the next year, e.g. 12/2024 becomes 1/2025.
                if (nextMonth == 12)
                {
                    nextMonth = 1;
                    nextYear += 1;
                }
                else
                {
                    nextMonth++;
                }

                if (nextYear != SelectedYear)
                {
                    // Added at the end because stepping forward only ever goes one past the last
                    // year.
                    if (!Years.Contains(nextYear))
                    {
                        Years.Add(nextYear);
                    }

                    SelectedYear = nextYear;
                }
                // Set back to true before the month changes, so that one setter writes the
                // settings and raises MonthChanged.
                IsInitialized = true;
                SelectedMonth = Months.First(x => x.Month == nextMonth);
            }
            else
            {
                // With no month selected, January is chosen and the year stays as it is.
                SelectedMonth = Months.First();
            }
        }
        protected virtual void OnSelectedMonthChanged()
        {
            if (IsInitialized)
            {
                UpdateSettings();
                MonthChanged?.Invoke(SelectedMonth);
            }
        }
        protected virtual void OnSelectedYearChanged()
        {
            if (IsInitialized)
            {
                UpdateSettings();
                YearChanged?.Invoke(SelectedYear);
            }
        }

        public void PreviousMonth()
        {
            if (SelectedMonth != null)
            {
                IsInitialized = false;
                var previousMonth = SelectedMonth.Month;
                var previousYear = SelectedYear;

                // January wraps to December of the year before, e.g. 1/2025 becomes 12/2024.
                if (previousMonth == 1)
                {
                    previousMonth = 12;
                    previousYear -= 1;
                }
                else
                {
                    previousMonth--;
                }

                if (previousYear != SelectedYear)
                {
                    if (!Years.Contains(previousYear))
                    {
                        // Inserted at the front so Years stays ascending.
                        Years.Insert(0, previousYear);
                    }

                    SelectedYear = previousYear;
                }

                IsInitialized = true;

                SelectedMonth = Months.First(x => x.Month == previousMonth);
            }
            else
            {
                SelectedMonth = Months.First();
            }
        }


        private void UpdateSettings()
        {
            // Writes only when OverrideSettings is on, so a selector built with false never
            // changes the stored month and year.
            if (DesignTimeHelper.IsInRuntimeMode && OverrideSettings && SelectedMonth != null && SelectedYear != default(short))
            {
                Settings.LastMonth = SelectedMonth.Month;
                Settings.LastYear = SelectedYear;
            }
        }

        public delegate void MonthChangedEventArgs(MonthItem newMonth);

        public delegate void YearChangedEventArgs(short newYear);

        public event MonthChangedEventArgs MonthChanged;
        public event YearChangedEventArgs YearChanged;
    }
}
