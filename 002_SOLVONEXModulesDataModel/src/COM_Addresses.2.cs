using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Adressen</summary>
public partial class COM_Addresses
{
    /// <summary>
    /// Identity key shared by company and object address links.
    /// </summary>
    public int COM_AddressID { get; set; }

    /// <summary>Art der Adresse</summary>
    public short TY_COM_AddressTypeID { get; set; }

    /// <summary>Straße</summary>
    public string? Street { get; set; }

    public string? Zip { get; set; }

    public string? City { get; set; }

    /// <summary>Land</summary>
    public int TY_COM_NationID { get; set; }

    /// <summary>Bundesland</summary>
    public short TY_COM_FederalStateID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Addresses are linked to companies and objects through join rows, not through direct keys.
    /// </summary>
    public virtual ICollection<C_Company_Addresses> C_Company_Addresses { get; set; } = new List<C_Company_Addresses>();

    public virtual ICollection<C_Object_Addresses> C_Object_Addresses { get; set; } = new List<C_Object_Addresses>();

    /// <summary>
    /// This is required. Deleting a referenced address type fails while tracked addresses still
    /// point to it.
    /// </summary>
    public virtual TY_COM_AddressTypes TY_COM_AddressType { get; set; } = null!;

    public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; } = null!;

    public virtual TY_COM_Nations TY_COM_Nation { get; set; } = null!;
}
