using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>korrespondierende Tätigkeitsarten je Objekt</summary>
public partial class C_Objects_CraftTypes
{
    /// <summary>
    /// Join row. Both sides are required, and IsActive defaults to true.
    /// </summary>


    /// <summary>eintrag verwenden</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the object fails while tracked rows still point to it.
    /// </summary>

}
