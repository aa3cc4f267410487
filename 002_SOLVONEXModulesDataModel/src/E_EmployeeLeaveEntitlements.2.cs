using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Urlaubsanspruchsberechnung</summary>
public partial class E_EmployeeLeaveEntitlements
{
    /// <summary>
    /// One entitlement row per employee and Year. Leaves are booked against it.
    /// </summary>
    public int E_EmployeeLeaveEntitlementID { get; set; }

    public int E_EmployeeID { get; set; }

    /// <summary>Vollzeitanspruch</summary>
    public byte VacationDays { get; set; }

    /// <summary>angefallener Urlaub in Timeschedule</summary>
    public byte AccruedDays { get; set; }

    /// <summary>abgelaufen</summary>
    public bool IsExpired { get; set; }

    /// <summary>Urlaubsjahr</summary>
    public int Year { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting an entitlement fails while tracked leaves still hang on it.
    /// </summary>
    public virtual ICollection<E_EmployeeLeaves> E_EmployeeLeaves { get; set; } = new List<E_EmployeeLeaves>();

    public virtual E_Employees E_Employee { get; set; } = null!;
}
