using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Monatliche Abrechnungsergebnisse für Mitarbeiter</summary>
public partial class E_EmployeeMonthlyBills
{
    /// <summary>
    /// One row per employee, Year and Month.
    /// </summary>



    /// <summary>
    /// A byte holding the month number.
    /// </summary>

    public int? WorkDays { get; set; }

    /// <summary>
    /// Target minutes. 480 means 8 hours.
    /// </summary>
    public int? SollMinutes { get; set; }

    public int? RealMinutes { get; set; }

    /// <summary>
    /// LockedAt and LockedBy go with this flag. Null values mean no lock was recorded.
    /// </summary>
    public bool IsLocked { get; set; }

    public DateTime? LockedAt { get; set; }

    public int? LockedBy { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>Farbe für Abrechnungsmonat in Auswertung</summary>
    public int? CalcColor { get; set; }

    /// <summary>Farbe für Abrechnungsmonat in Abrechnung</summary>
    public int? BillColor { get; set; }

    /// <summary>
    /// Deleting an employee fails while tracked bills remain.
    /// </summary>
}
