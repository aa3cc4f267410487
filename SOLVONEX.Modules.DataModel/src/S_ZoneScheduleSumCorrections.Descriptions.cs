using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Abrechungsergebnisse je Sachbearbeiter und Bereich und Monat</summary>
public partial class S_ZoneScheduleSumCorrections
{
    /// <summary>
    /// Guid key without configured generation.
    /// </summary>
    public Guid S_ZoneScheduleSumCorrectionID { get; set; }

    /// <summary>
    /// Together with Year, Month and TY_S_SumTypesID, this identifies one correction.
    /// </summary>
    public int S_ZoneSchedulesID { get; set; }

    public int Year { get; set; }

    public byte Month { get; set; }

    public short TY_S_SumTypesID { get; set; }

    /// <summary>
    /// Correction in minutes. TY_S_SumTypes.MinusValue marks negative sums.
    /// </summary>
    public int Minutes { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the schedule or the sum type fails while tracked corrections exist.
    /// </summary>

}
