using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Urlaubsgewährung</summary>
public partial class E_EmployeeLeaves
{
    /// <summary>
    /// A leave is booked against an entitlement, not directly against an employee.
    /// </summary>


    /// <summary>
    /// The span FromDay to ToDay is kept separately from the day count VacationDays.
    /// </summary>
    public DateTime FromDay { get; set; }

    public DateTime ToDay { get; set; }

    /// <summary>Urlaub</summary>
    public byte VacationDays { get; set; }

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the entitlement fails while loaded leaves reference it.
    /// </summary>
}
