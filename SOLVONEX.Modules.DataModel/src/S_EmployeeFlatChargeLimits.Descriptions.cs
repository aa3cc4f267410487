using System;

namespace SOLVONEX.Modules.DataModel;

public partial class S_EmployeeFlatChargeLimits
{
    /// <summary>
    /// Guid key without configured generation, so the caller supplies it.
    /// </summary>

    /// <summary>
    /// A plain column with no configured relationship to E_Employees.
    /// </summary>
    public int? E_EmployeeID { get; set; }

    /// <summary>Zuordnung des Tages</summary>
    public DateTime ForDate { get; set; }

    /// <summary>maximale Pauschalen zur Montage vor Ort</summary>
    public int FlatChargeLimit { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
}
