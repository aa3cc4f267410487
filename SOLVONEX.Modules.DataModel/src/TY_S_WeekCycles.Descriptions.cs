using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

public partial class TY_S_WeekCycles
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    public int Cycle { get; set; }

    public int BeginYear { get; set; }

    /// <summary>
    /// Begin and end are given as year plus week number. Null end values mean open-ended.
    /// </summary>
    public byte BeginKW { get; set; }

    public int? EndYear { get; set; }

    public byte? EndKW { get; set; }

}
