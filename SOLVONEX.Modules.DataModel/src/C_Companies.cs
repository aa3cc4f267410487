/*
 * Maps a company row that owns objects, users and relations, and reaches addresses through
 * C_Company_Addresses. CompanyName is required and capped at 500 characters, the federal state key
 * is required, and ClientNumber is optional. The class index leads with IsActive, then the federal
 * state, then CompanyNumber, so it serves lookups that filter on the active flag first.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index("IsActive", "TY_COM_FederalStateID", "CompanyNumber", Name = "IX_C_Companies_QUERIES")]
    public partial class C_Companies
    {
        [Key]
        public int C_CompanyID { get; set; }
        [Required]
        [StringLength(500)]
        public string CompanyName { get; set; }
        public int CompanyNumber { get; set; }
        public int? ClientNumber { get; set; }
        public short TY_COM_FederalStateID { get; set; }
        public bool IsActive { get; set; }
        public bool IsInternal { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("TY_COM_FederalStateID")]
        [InverseProperty("C_Companies")]
        public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; }
        /// <summary>
        /// Collections start as empty lists so new related rows can be added without a null check;
        /// they hold database rows only once they are included or otherwise loaded.
        /// </summary>
        [InverseProperty("C_Company")]
        public virtual ICollection<C_Company_Addresses> C_Company_Addresses { get; set; } = new List<C_Company_Addresses>();
        [InverseProperty("C_Company")]
        public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();
        [InverseProperty("C_Company")]
        public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();
        [InverseProperty("C_Company")]
        public virtual ICollection<U_Users> U_Users { get; set; } = new List<U_Users>();
    }
}
