/*
 * Link row between a user and an employee, with a relation type and creation and update stamps;
 * the key allows one relation type per pair. The QUERIES index lists E_EmployeeID first, so a
 * lookup of all users linked to one employee can use it instead of the key, which starts with
 * U_UserID.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Tabelle zur Verbindung von Nutzern des Systems und MA
    /// </summary>
    [PrimaryKey(nameof(U_UserID), nameof(E_EmployeeID))]
    [Index(nameof(E_EmployeeID), nameof(U_UserID), Name = "IX_U_EmployeeRelations_QUERIES")]
    public partial class U_EmployeeRelations
    {

        /// <summary>
        /// Find takes the user id first and then the employee id, matching the PrimaryKey
        /// attribute.
        /// </summary>
        [Key]   
        public int U_UserID { get; set; }

        [Key]
        public int E_EmployeeID { get; set; }

        public short TY_U_EmployeeRelationTypeID { get; set; }

        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        // Navigation properties

        [ForeignKey("E_EmployeeID")]
        [InverseProperty("U_EmployeeRelations")]
        public virtual E_Employees E_Employee { get; set; }

        [ForeignKey("TY_U_EmployeeRelationTypeID")]
        [InverseProperty("U_EmployeeRelations")]
        public virtual TY_U_EmployeeRelationTypes TY_U_EmployeeRelationType { get; set; }

        [ForeignKey("U_UserID")]
        [InverseProperty("U_EmployeeRelations")]
        public virtual U_Users U_User { get; set; }
    }
}
