using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpft Firma/Objekt und Adressen</summary>
public partial class C_Object_Addresses
{
    /// <summary>
    /// Join row between an object and an address. Both keys are required.
    /// </summary>


    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting either side fails while loaded join rows still reference it.
    /// </summary>

}
