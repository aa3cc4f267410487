/*
 * Names the seven row kinds of a week, numbered from zero.
 */
namespace SOLVONEX.UI.Views.Modules.Scheduling;

public enum WeekRowType
{
    HoursTotal,
    ManualAdvice,
    DayRate,
    WorkStart,
    WorkEnd,
    WorkBreak,
    WorkBreakNight
}
