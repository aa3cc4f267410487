/*
 * Address type lookup with a short key that the application assigns (the context sets
 * ValueGeneratedNever), a name, and the addresses of that type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Adresstypen</summary>
public partial class TY_COM_AddressTypes
{
    [Key]
    public short TY_COM_AddressTypeID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<COM_Addresses> COM_Addresses { get; set; } = new List<COM_Addresses>();
}
