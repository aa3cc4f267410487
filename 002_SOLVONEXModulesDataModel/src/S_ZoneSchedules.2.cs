using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung je Mitarbeiter</summary>
public partial class S_ZoneSchedules
{
    /// <summary>
    /// Schedule key. Writes fire H_S_ZoneSchedules_AuditTrigger.
    /// </summary>
    public int S_ZoneSchedulesID { get; set; }

    /// <summary>
    /// Nullable. Deleting a tracked month schedule clears it.
    /// </summary>
    public int? S_MonthScheduleID { get; set; }

    /// <summary>
    /// Null means no start or end bound.
    /// </summary>
    public DateTime? FromDate { get; set; }

    /// <summary>Arbeitszone</summary>
    public int C_WorkZoneID { get; set; }

    public DateTime? ToDate { get; set; }

    /// <summary>vorrangiger Bereich falls der Sachbearbeiter kurrzeitig in einem anderem Bereich gebunden ist</summary>
    public DateTime? DeputyFromDate { get; set; }

    /// <summary>
    /// Pairs with DeputyFromDate for the deputy period.
    /// </summary>
    public DateTime? DeputyToDate { get; set; }

    /// <summary>
    /// Nullable, so the schedule can have no employee.
    /// </summary>
    public int? E_EmployeeID { get; set; }

    /// <summary>Tagesstundensoll</summary>
    public int? PlanMinutesPerDay { get; set; }

    /// <summary>Wochenstundensoll</summary>
    public int? PlanMinutesPerWeek { get; set; }

    /// <summary>Monatsstundensoll</summary>
    public int? PlanMinutesPerMonth { get; set; }

    /// <summary>durchschnittliche Wochenarbeitszeit</summary>
    public int? PlanMinutesPerWeekOrPaidWorkingDay { get; set; }

    public short? TY_S_ExportSpecialWageTypeID { get; set; }

    public short? TY_S_EmployeeTaxTypeID { get; set; }

    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual E_Employees? E_Employee { get; set; }

    public virtual ICollection<S_DayAdditionDetails> S_DayAdditionDetails { get; set; } = new List<S_DayAdditionDetails>();

    public virtual ICollection<S_DaySchedules> S_DaySchedules { get; set; } = new List<S_DaySchedules>();

    public virtual S_MonthSchedules? S_MonthSchedule { get; set; }

    public virtual ICollection<S_WeekDaySchedules> S_WeekDaySchedules { get; set; } = new List<S_WeekDaySchedules>();

    /// <summary>
    /// The one-to-one bills row may not exist despite the null! initialiser.
    /// </summary>
    public virtual S_ZoneScheduleBills S_ZoneScheduleBills { get; set; } = null!;

    public virtual ICollection<S_ZoneScheduleSumCorrections> S_ZoneScheduleSumCorrections { get; set; } = new List<S_ZoneScheduleSumCorrections>();

    public virtual TY_S_EmployeeTaxTypes? TY_S_EmployeeTaxType { get; set; }

    public virtual TY_S_ExportSpecialWageTypes? TY_S_ExportSpecialWageType { get; set; }

    /// <summary>
    /// Mapped with a shadow foreign key, as no key property is declared.
    /// </summary>
    public virtual TY_S_WeekCycles? TY_S_WeekCycle { get; set; }

    /// <summary>
    /// Deleting the work zone fails while tracked schedules reference it.
    /// </summary>
    public virtual C_WorkZones C_WorkZone { get; set; } = null!;
}
