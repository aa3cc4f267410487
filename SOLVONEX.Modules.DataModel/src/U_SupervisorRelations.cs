/*
 * Supervisor link between two users. Parent_UserID and Child_UserID form the key, so each pair has
 * one supervisor type, and the reversed pair is a separate row. Both ends point into U_Users
 * through separate navigations that pair with U_SupervisorRelationsChild_User and
 * U_SupervisorRelationsParent_User. The index on the type serves filters by supervisor type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [PrimaryKey(@"Parent_UserID", @"Child_UserID")]
    [Index(@"TY_U_SupervisorTypeID", Name = @"IX_U_SupervisorRelations_QUERIES")]
    public partial class U_SupervisorRelations
    {
        [Key]
        public int Parent_UserID { get; set; }
        [Key]
        public int Child_UserID { get; set; }
        public short TY_U_SupervisorTypeID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey(@"Child_UserID")]
        [InverseProperty("U_SupervisorRelationsChild_User")]
        public virtual U_Users Child_User { get; set; } = null!;
        [ForeignKey(@"Parent_UserID")]
        [InverseProperty("U_SupervisorRelationsParent_User")]
        public virtual U_Users Parent_User { get; set; } = null!;
        [ForeignKey(@"TY_U_SupervisorTypeID")]
        [InverseProperty("U_SupervisorRelations")]
        public virtual TY_U_SupervisorTypes TY_U_SupervisorType { get; set; } = null!;
    }
}
