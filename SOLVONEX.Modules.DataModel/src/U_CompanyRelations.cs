/*
 * Link row between a user and a company, with a relation type and creation and update stamps. The
 * PrimaryKey attribute makes (U_UserID, C_CompanyID) the key, so a user has at most one relation
 * type per company. The three navigations name their foreign keys and pair with collections on the
 * other entities.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Tabelle zur Verbindung von Nutzern des Systems und Firmen
    /// </summary>
    [PrimaryKey(nameof(U_UserID), nameof(C_CompanyID))]
    public partial class U_CompanyRelations
    {  
        /// <summary>
        /// Key order follows the PrimaryKey attribute, so Find takes the user id first and then the
        /// company id.
        /// </summary>
        [Key]    
        public int U_UserID { get; set; }

        [Key]
        public int C_CompanyID { get; set; }

        public short TY_U_CompanyRelationTypeID { get; set; }

        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        // Navigation properties

        [ForeignKey("C_CompanyID")]
        [InverseProperty("U_CompanyRelations")]
        public virtual C_Companies C_Company { get; set; }

        [ForeignKey("TY_U_CompanyRelationTypeID")]
        [InverseProperty("U_CompanyRelations")]
        public virtual TY_U_ComanyRelationTypes TY_U_CompanyRelationType { get; set; }

        [ForeignKey("U_UserID")]
        [InverseProperty("U_CompanyRelations")]
        public virtual U_Users U_User { get; set; }
    }
}
