using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpft Firma und Adressinformationen</summary>
public partial class C_Company_Addresses
{
    /// <summary>
    /// Join row. Both keys are required, and neither side cascades on delete.
    /// </summary>


    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the address fails while tracked join rows still reference it.
    /// </summary>

}
