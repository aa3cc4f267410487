using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Adressen</summary>
public partial class COM_Addresses
{
    /// <summary>
    /// Identity key shared by company and object address links.
    /// </summary>

    /// <summary>Art der Adresse</summary>

    /// <summary>Straße</summary>

    public string? Zip { get; set; }


    /// <summary>Land</summary>

    /// <summary>Bundesland</summary>

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Addresses are linked to companies and objects through join rows, not through direct keys.
    /// </summary>


    /// <summary>
    /// This is required. Deleting a referenced address type fails while tracked addresses still
    /// point to it.
    /// </summary>


}
