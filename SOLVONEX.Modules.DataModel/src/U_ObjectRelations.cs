/*
 * Link row between a user and an object, with creation and update stamps. The relation type is
 * part of the key, so one user can hold several relations to the same object, one per type. For
 * example, user 7 and object 3 may have rows with types 1 and 2, but not two rows with type 1. The
 * QUERIES index on the type alone serves filters by type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Tabelle zur Verbindung von Nutzern des Systems und Objekten
    /// </summary>
    [PrimaryKey(nameof(U_UserID), nameof(C_ObjectID), nameof(TY_U_ObjectRelationTypeID))]
    [Index(nameof(TY_U_ObjectRelationTypeID), Name = "IX_U_ObjectRelations_QUERIES")]
    public partial class U_ObjectRelations
    {
        [Key]    
        public int U_UserID { get; set; }

        [Key]
        public int C_ObjectID { get; set; }

        [Key]
        public short TY_U_ObjectRelationTypeID { get; set; }

        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        // Navigation properties

        [ForeignKey("C_ObjectID")]
        [InverseProperty("U_ObjectRelations")]
        public virtual C_Objects C_Object { get; set; }

        [ForeignKey("TY_U_ObjectRelationTypeID")]
        [InverseProperty("U_ObjectRelations")]
        public virtual TY_U_ObjectRelationTypes TY_U_ObjectRelationType { get; set; }

        [ForeignKey("U_UserID")]
        [InverseProperty("U_ObjectRelations")]
        public virtual U_Users U_User { get; set; }
    }
}
