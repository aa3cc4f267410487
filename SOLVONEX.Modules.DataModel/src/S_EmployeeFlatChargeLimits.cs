/*
 * Maps a Limit value with its ValidFrom date and H_ stamps. No foreign keys or navigations are
 * declared, so rows stand on their own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class S_EmployeeFlatChargeLimits
{
    [Key]
    public int S_EmployeeFlatChargeLimitID { get; set; }

    public DateTime ValidFrom { get; set; }

    public double Limit { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }
}
