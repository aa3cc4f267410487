using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpft Firma/Objekt und Adressen</summary>
public partial class C_Object_Addresses
{
    /// <summary>
    /// Join row between an object and an address. Both keys are required.
    /// </summary>
    public int C_ObjectID { get; set; }

    public int COM_AddressID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting either side fails while loaded join rows still reference it.
    /// </summary>
    public virtual COM_Addresses COM_Address { get; set; } = null!;

    public virtual C_Objects C_Object { get; set; } = null!;
}
