using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpft Firma und Adressinformationen</summary>
public partial class C_Company_Addresses
{
    /// <summary>
    /// Join row. Both keys are required, and neither side cascades on delete.
    /// </summary>
    public int C_CompanyID { get; set; }

    public int COM_AddressID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting the address fails while tracked join rows still reference it.
    /// </summary>
    public virtual COM_Addresses COM_Address { get; set; } = null!;

    public virtual C_Companies C_Company { get; set; } = null!;
}
