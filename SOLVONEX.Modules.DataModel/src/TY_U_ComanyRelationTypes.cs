/*
 * Lookup of user-company relation types with a key that the application assigns and a name.
 * Relation rows hold a non-nullable key to it, so deleting a type that is in use fails.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Arten der Verbindung von Nutzern des Systems und Firmen
    /// </summary>
    public partial class TY_U_ComanyRelationTypes
    {
        [Key]
        public short TY_U_CompanyRelationTypeID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Not marked Required, unlike Name.
        /// </summary>
        [StringLength(50)]
        public string Description { get; set; }

        // Navigation properties


        [InverseProperty("TY_U_CompanyRelationType")]
        public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();
    }
}
