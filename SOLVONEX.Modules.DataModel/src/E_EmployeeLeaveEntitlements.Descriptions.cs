using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Urlaubsanspruchsberechnung</summary>
public partial class E_EmployeeLeaveEntitlements
{
    /// <summary>
    /// One entitlement row per employee and Year. Leaves are booked against it.
    /// </summary>


    /// <summary>Vollzeitanspruch</summary>
    public byte VacationDays { get; set; }

    /// <summary>angefallener Urlaub in Timeschedule</summary>
    public byte AccruedDays { get; set; }

    /// <summary>abgelaufen</summary>

    /// <summary>Urlaubsjahr</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting an entitlement fails while tracked leaves still hang on it.
    /// </summary>

}
