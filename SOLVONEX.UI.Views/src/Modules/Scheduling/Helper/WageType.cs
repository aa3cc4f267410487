/*
 * Numbers the wage categories 1 to 18 explicitly, covering productive work, night and Sunday
 * additions, holidays, leave variants, sickness and absences.
 */
namespace SOLVONEX.UI.Views.Modules.Scheduling.Helper;

public enum WageType
{
    Productive = 1,
    NightAddition = 2,
    SundayAddition = 3,
    HolidayUnproductive = 4,
    HolidayProductive = 5,
    Leave = 6,
    LeaveUnpayed = 7,
    LeaveAdditional = 8,
    LeaveCompensation = 9,
    LeavePreviousYear = 10,
    Diseased = 11,
    DiseasedMoney = 12,
    WorkProhibited = 13,
    AbsentUnexcused = 14,
    AbsentExcused = 15,
    Unproductive = 16,
    ChildDeseased = 17,
    DiseasedHoliday = 18
}
