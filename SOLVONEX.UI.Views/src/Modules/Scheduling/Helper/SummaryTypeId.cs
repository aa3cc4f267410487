namespace SOLVONEX.UI.Views.Modules.Scheduling.Helper;

/// <summary>
/// TY_S_SumTypes IDs of the month sums, as ZoneScheduleSettingSums reads them.
/// </summary>
public enum SummaryTypeId : short
{
    Addition = 1,
    AdditionDay = 2,
    AdditionHoliday = 3,
    AdditionNight = 4,
    AdditionSunday = 5,
    Diseased = 6,
    Holiday = 7,
    HolidayProductive = 8,
    Hours = 9,
    HoursTotal = 10,
    Leave = 11,
    LeaveAdditional = 12,
    LeaveCompensation = 13,
    LeavePreviousYear = 14,
    NightAddition = 15,
    SundayAddition = 16,
    WorkProhibition = 17,
    AdditionNightWithTax = 18,
    NightAdditionWithTax = 19
}
