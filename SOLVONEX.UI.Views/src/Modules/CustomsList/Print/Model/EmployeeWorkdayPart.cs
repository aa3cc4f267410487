/*
 * Describes one worked time range of an employee on a day within a workzone and derives the
 * supplement label printed for it. AdditionType takes a same-day path or a night-shift path that
 * splits the range at midnight, checking holidays, Sundays and night hours. The night-shift path
 * reaches the data repository through Parent three levels up and uses the object's federal state,
 * falling back to the company's, so that chain must be set.
 */
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.SharedLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.CustomsList.Print.Model
{
    [System.Diagnostics.DebuggerDisplay("{Day}: {WorkStart} - {WorkEnd}")]
    public class EmployeeWorkdayPart
    {
        public EmployeeWorkdayPart(EmployeeWorkzone parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Returns an empty string when either time is missing.
        /// </summary>
        public string AdditionType
        {
            get
            {
                string add = string.Empty;

                if (WorkStart.HasValue && WorkEnd.HasValue)
                {
                    DateTime jobStart = Day.Date.Add(WorkStart.Value);
                    DateTime jobEnd = Day.Date.Add(WorkEnd.Value);
                    // handle nightshift
                    var nightshift = jobStart > jobEnd;
                    if (nightshift)
                        jobEnd = jobEnd.AddDays(1);

                    if (!nightshift)
                    {
                        // WorkBreak is subtracted from hours, so it is in hours; e.g. 08:00–17:00
                        // with a break of 1 gives 8.
                        var workMinusBreak = Calculations.Round((jobEnd - jobStart).TotalHours - this.WorkBreak);

                        // Only the first match is returned: holiday, then Sunday, then night
                        // hours; if none applies the result is empty.
                        if (IsPublicHoliday)
                            return $"FZ {workMinusBreak}";

                        if (this.Day.DayOfWeek == DayOfWeek.Sunday)
                            return $"SZ {workMinusBreak}";

                        double normal = 0;
                        var nightHours = Calculations.Round(Math.Max(normal, Calculations.GetHoursInNightTime(WorkStart, WorkEnd).GetValueOrDefault() - this.WorkBreak));
                        if (nightHours > 0)
                            return $"NZ {Calculations.Round(nightHours)}h";
                    }
                    else
                    {
                        double hoursFZ = 0;
                        double hoursRZ = 0;
                        double hoursNZ = 0;

                        // first day
                        double hoursStart = Calculations.Round((jobEnd.Date - jobStart).TotalHours);
                        if (IsPublicHoliday)
                            hoursFZ += hoursStart;
                        else if (jobStart.DayOfWeek == DayOfWeek.Sunday)
                            hoursRZ += hoursStart;
                        else
                        {
                            var hoursOne = Calculations.GetHoursInNightTime(this.WorkStart, TimeSpan.Zero);
                            if (hoursOne > 0)
                                hoursNZ += hoursOne.Value;
                        }

                        // The day after midnight is checked against the holiday calendar, whereas
                        // the first day relies on IsPublicHoliday.
                        var holidayPrintPreview = HolidayCalculator.GetDayType(jobEnd.Date, Parent.Parent.Parent.DataRepository, Parent.Object.TY_COM_FederalStateID ?? Parent.Company.TY_COM_FederalStateID, Parent.C_ObjectID, out HolidayInformation holidayInfo) == DayType.PublicHoliday;
                        // The whole break is taken off the post-midnight hours, clamped at zero:
                        // 22:00–06:00 with a 0.5 break gives 5.5.
                        var workloadPostmidnight = Calculations.Round(Math.Max(0, (jobEnd - jobEnd.Date).TotalHours - this.WorkBreak));

                        if (holidayPrintPreview)
                            hoursFZ += workloadPostmidnight;
                        else if (jobEnd.DayOfWeek == DayOfWeek.Sunday)
                            hoursRZ += workloadPostmidnight;
                        else
                        {
                            var hoursTwo = Calculations.GetHoursInNightTime(TimeSpan.Zero, this.WorkEnd);
                            var hours = Calculations.Round(Math.Max(0, hoursTwo.GetValueOrDefault() - this.WorkBreak));
                            if (hours > 0)
                                hoursNZ += hours;
                        }

                        // Each label with hours above zero becomes its own line, so several can be
                        // printed together.
                        List<string> print = new List<string>();
                        if (hoursFZ > 0)
                            print.Add($"FZ {hoursFZ}h");

                        if (hoursRZ > 0)
                            print.Add($"SZ {hoursRZ}h");

                        if (hoursNZ > 0)
                            print.Add($"NZ {hoursNZ}h");

                        return string.Join(Environment.NewLine, print);
                    }
                }

                return add;
            }
        }

        /// <summary>
        /// Calendar date of the part; start and end times are added to it as offsets.
        /// </summary>
        public DateTime Day { get; set; }

        public DateTime EndDateTime { get; set; }
        public bool HasVt { get; set; }

        public string Hint { get; set; }

        public bool IsAdditionalWork { get; set; }

        public bool IsDeviation { get; set; }

        public bool IsLeaveTaken { get; set; }

        public bool IsPublicHoliday { get; set; }

        public bool IsRegularWork { get; set; }

        public EmployeeWorkzone Parent { get; set; }

        public DateTime StartDateTime { get; set; }

        public double WorkBreak { get; set; }

        /// <summary>
        /// An end earlier than the start marks a night shift ending on the next day.
        /// </summary>
        public TimeSpan? WorkEnd { get; set; }

        public double WorkHoursAddtional { get; set; }

        public double WorkHoursPlanned { get; set; }

        public TimeSpan? WorkStart { get; set; }
    }
}
