/*
 * Maps an address row with contact fields, three required lookup keys and audit columns; companies
 * and objects reach addresses only through the C_Company_Addresses and C_Object_Addresses link
 * entities, so the schema allows one address row to be linked to several owners. With nullable
 * annotations disabled, EF Core treats a string column as optional unless it is marked required,
 * and no string here is marked required.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class COM_Addresses
    {
        /// <summary>
        /// Single-column key; the link entities use it as one half of their composite keys.
        /// </summary>
        [Key]
        public int COM_AddressID { get; set; }
        [StringLength(200)]
        public string Street { get; set; }
        [StringLength(50)]
        public string Number { get; set; }
        [StringLength(200)]
        public string Addition { get; set; }
        [StringLength(200)]
        public string City { get; set; }
        [StringLength(50)]
        public string ZipCode { get; set; }
        [StringLength(50)]
        public string Phone { get; set; }
        [StringLength(50)]
        public string Fax { get; set; }
        [StringLength(200)]
        public string Mail { get; set; }
        [StringLength(200)]
        public string Web { get; set; }
        /// <summary>
        /// The three type keys are non-nullable, so each address must point at an address type, a
        /// nation and a federal state before it can be saved.
        /// </summary>
        public short TY_COM_AddressTypeID { get; set; }
        public int TY_COM_NationID { get; set; }
        public short TY_COM_FederalStateID { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// H_Created is non-nullable and holds DateTime.MinValue if never assigned, while the
        /// update time and both token ids may stay null.
        /// </summary>
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("TY_COM_AddressTypeID")]
        [InverseProperty("COM_Addresses")]
        public virtual TY_COM_AddressTypes TY_COM_AddressType { get; set; }
        [ForeignKey("TY_COM_FederalStateID")]
        [InverseProperty("COM_Addresses")]
        public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; }
        [ForeignKey("TY_COM_NationID")]
        [InverseProperty("COM_Addresses")]
        public virtual TY_COM_Nations TY_COM_Nation { get; set; }
        [InverseProperty("COM_Address")]
        public virtual ICollection<C_Company_Addresses> C_Company_Addresses { get; set; } = new List<C_Company_Addresses>();
        [InverseProperty("COM_Address")]
        public virtual ICollection<C_Object_Addresses> C_Object_Addresses { get; set; } = new List<C_Object_Addresses>();
    }
}
