/*
 * Maps one work zone's schedule within a month schedule to a table through Entity Framework Core.
 * It carries leave and hour figures, notes, stored calculation results and audit fields. It is the
 * parent of day, week-day, day-addition and sum-correction rows and of at most one bill row. It
 * refers to its month schedule, work zone, optional employee and several type lookups, and the
 * unique index lets each work zone appear only once per month schedule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index("S_MonthScheduleID", "C_WorkZoneID", Name = "IX_S_ZoneSchedules_MonthSchedule_WorkZone_UNIQUE", IsUnique = true)]
[Index("C_WorkZoneID", "E_EmployeeID", "S_MonthScheduleID", "TY_S_EmployeeTaxTypeID", Name = "IX_S_ZoneSchedules_QUERIES")]
[Index(nameof(E_EmployeeID), Name = "IX_S_ZoneSchedules_QUERIES_EmployeeRelated")]
public partial class S_ZoneSchedules
{
    [Key]
    public int S_ZoneScheduleID { get; set; }

    public int S_MonthScheduleID { get; set; }

    public int C_WorkZoneID { get; set; }

    /// <summary>
    /// Nullable, so a zone schedule can exist with no employee assigned, and the employee
    /// navigation is then null.
    /// </summary>
    public int? E_EmployeeID { get; set; }

    public double? LeaveEntitlement { get; set; }

    public double? LeavePreviousYear { get; set; }

    public double? LeaveTaken { get; set; }

    public double? HoursTarget { get; set; }

    public double? HourlyRate { get; set; }

    public short? TY_S_EmployeeTaxTypeID { get; set; }

    public DateTime? LimitationDate { get; set; }

    public DateTime? DischargeDate { get; set; }

    public bool? IsActualBilling { get; set; }

    public short? TY_S_WeekCycleID { get; set; }

    public bool? IsCycleEven { get; set; }

    public bool? IsKeyObject { get; set; }

    public int? DeviantCostUnit { get; set; }

    [StringLength(50)]
    public string Surveillance { get; set; }

    [StringLength(2000)]
    public string Information { get; set; }

    [StringLength(2000)]
    public string Notes { get; set; }

    [StringLength(2000)]
    public string NotesDevisionManager { get; set; }

    public double? TotalHours { get; set; }

    /// <summary>
    /// Only the creation time is required; the update, approval and token fields are nullable and
    /// may be absent.
    /// </summary>
    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    public bool? IsJumper { get; set; }

    /// <summary>
    /// Each Calc field holds text of at most 15 characters rather than a number, so any arithmetic
    /// on it needs parsing first.
    /// </summary>
    [StringLength(15)]
    public string CalcDailyRate { get; set; }

    [StringLength(15)]
    public string CalcFlatCharge { get; set; }

    [StringLength(15)]
    public string CalcHours { get; set; }

    [StringLength(15)]
    public string CalcNightAddition { get; set; }

    [StringLength(15)]
    public string CalcSundayAddition { get; set; }

    [StringLength(15)]
    public string CalcAdditionDay { get; set; }

    [StringLength(15)]
    public string CalcAdditionNight { get; set; }

    [StringLength(15)]
    public string CalcAdditionSunday { get; set; }

    [StringLength(15)]
    public string CalcLeave { get; set; }

    [StringLength(15)]
    public string CalcLeaveAdditional { get; set; }

    [StringLength(15)]
    public string CalcLeaveCompensation { get; set; }

    [StringLength(15)]
    public string CalcLeavePreviousYear { get; set; }

    [StringLength(15)]
    public string CalcDiseased { get; set; }

    [StringLength(15)]
    public string CalcHoliday { get; set; }

    [StringLength(15)]
    public string CalcWorkProhibition { get; set; }

    [StringLength(15)]
    public string CalcHolidayProductive { get; set; }

    public DateTime? CalcUpdated { get; set; }

    [StringLength(15)]
    public string CalcAdditionNightWithTax { get; set; }

    [StringLength(15)]
    public string CalcNightAdditionWithTax { get; set; }

    public short? TY_S_ExportSpecialWageTypeID { get; set; }

    /// <summary>
    /// Non-nullable, so both flags are false on a newly constructed instance until set.
    /// </summary>
    public bool NotesApplyNextMonth { get; set; }

    public bool NotesDevisionManagerApplyNextMonth { get; set; }

    /// <summary>
    /// Each collection starts as an empty list, so children can be added to a new instance without
    /// a null check.
    /// </summary>
    [InverseProperty("S_ZoneSchedule")]
    public virtual ICollection<S_DayAdditionDetails> S_DayAdditionDetails { get; set; } = new List<S_DayAdditionDetails>();

    [InverseProperty("S_ZoneSchedule")]
    public virtual ICollection<S_DaySchedules> S_DaySchedules { get; set; } = new List<S_DaySchedules>();

    [InverseProperty("S_ZoneSchedule")]
    public virtual ICollection<S_WeekDaySchedules> S_WeekDaySchedules { get; set; } = new List<S_WeekDaySchedules>();

    [InverseProperty("S_ZoneSchedule")]
    public virtual ICollection<S_ZoneScheduleSumCorrections> S_ZoneScheduleSumCorrections { get; set; } = new List<S_ZoneScheduleSumCorrections>();

    [ForeignKey("C_WorkZoneID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual C_WorkZones C_WorkZone { get; set; }

    [ForeignKey("E_EmployeeID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual E_Employees E_Employee { get; set; }

    [ForeignKey("S_MonthScheduleID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual S_MonthSchedules S_MonthSchedule { get; set; }

    /// <summary>
    /// A single reference rather than a collection, so each zone schedule has at most one bill row
    /// pointing back to it.
    /// </summary>
    [InverseProperty("S_ZoneSchedule")]
    public virtual S_ZoneScheduleBills S_ZoneScheduleBills { get; set; }

    [ForeignKey("TY_S_EmployeeTaxTypeID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual TY_S_EmployeeTaxTypes TY_S_EmployeeTaxType { get; set; }

    [ForeignKey("TY_S_ExportSpecialWageTypeID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual TY_S_ExportSpecialWageTypes TY_S_ExportSpecialWageType { get; set; }

    [ForeignKey("TY_S_WeekCycleID")]
    [InverseProperty("S_ZoneSchedules")]
    public virtual TY_S_WeekCycles TY_S_WeekCycle { get; set; }
}
