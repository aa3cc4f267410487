/*
 * Maps bill text for a zone schedule. Its key is also the foreign key to S_ZoneSchedules, so each
 * zone schedule has at most one bill row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class S_ZoneScheduleBills
{
    [Key]
    public int S_ZoneScheduleID { get; set; }

    public string BillData { get; set; }

    public DateTime H_Created { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    [ForeignKey("S_ZoneScheduleID")]
    [InverseProperty("S_ZoneScheduleBills")]
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; }
}
