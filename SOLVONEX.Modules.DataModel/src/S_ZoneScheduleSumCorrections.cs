/*
 * Holds an optional numeric correction for one sum type of one zone schedule, mapped by Entity
 * Framework Core. The composite key allows at most one row per pair, and each key column is also a
 * foreign key to its parent row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[PrimaryKey(nameof(S_ZoneScheduleID), nameof(TY_S_SumTypeID))]
public partial class S_ZoneScheduleSumCorrections
{
    [Key]
    public int S_ZoneScheduleID { get; set; }

    [Key]
    public short TY_S_SumTypeID { get; set; }

    /// <summary>
    /// Nullable, so a row can exist with no correction value stored.
    /// </summary>
    public double? Correction { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    [ForeignKey("S_ZoneScheduleID")]
    [InverseProperty("S_ZoneScheduleSumCorrections")]
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; }

    [ForeignKey("TY_S_SumTypeID")]
    [InverseProperty("S_ZoneScheduleSumCorrections")]
    public virtual TY_S_SumTypes TY_S_SumType { get; set; }
}
