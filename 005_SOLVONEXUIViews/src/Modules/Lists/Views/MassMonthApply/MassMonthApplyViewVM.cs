using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
    /// <summary>
    /// Carries month schedules into the following month ("Massen-Datenübernahme Folgemonat"). So far
    /// only the zone copy shared with the scheduling view's "Datenübernahme Vormonat" is written.
    /// </summary>
    public class MassMonthApplyViewVM
    {
        /// <summary>
        /// Copies the staff and settings of a zone into the same zone of another month. The employee is
        /// the one the caller found for the source zone (null when it no longer exists). Leave balances
        /// and calculated pay stay with their month; notes travel only when marked for the next month.
        /// </summary>
        public static void ApplyZoneSchedule(S_ZoneSchedules source, S_ZoneSchedules target, E_Employees? employee)
        {
            target.E_EmployeeID = employee?.E_EmployeeID;
            target.HoursTarget = source.HoursTarget;
            target.HourlyRate = source.HourlyRate;
            target.TY_S_EmployeeTaxTypeID = source.TY_S_EmployeeTaxTypeID;
            target.LimitationDate = source.LimitationDate;
            target.DischargeDate = source.DischargeDate;
            target.IsActualBilling = source.IsActualBilling;
            target.TY_S_WeekCycleID = source.TY_S_WeekCycleID;
            target.IsCycleEven = source.IsCycleEven;
            target.IsKeyObject = source.IsKeyObject;
            target.IsJumper = source.IsJumper;
            target.DeviantCostUnit = source.DeviantCostUnit;
            target.Surveillance = source.Surveillance;
            target.Information = source.Information;
            target.TY_S_ExportSpecialWageTypeID = source.TY_S_ExportSpecialWageTypeID;

            if (source.NotesApplyNextMonth)
            {
                target.Notes = source.Notes;
                target.NotesApplyNextMonth = true;
            }
            if (source.NotesDevisionManagerApplyNextMonth)
            {
                target.NotesDevisionManager = source.NotesDevisionManager;
                target.NotesDevisionManagerApplyNextMonth = true;
            }
        }
    }
}
