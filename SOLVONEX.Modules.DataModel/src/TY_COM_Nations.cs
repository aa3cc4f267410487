/*
 * Nation lookup with an int key that the application assigns, a required name and a required short
 * name, and the addresses and federal states that refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Länder/ Nationen
    /// </summary>
    public partial class TY_COM_Nations
    {       
        /// <summary>
        /// The database never generates this key. The link from federal states uses ClientSetNull
        /// and their TY_COM_NationID is a non-nullable int, so deleting a nation that is still in
        /// use fails.
        /// </summary>
        [Key]
        public int TY_COM_NationID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(10)]
        public string ShortName { get; set; }


        // Navigation properties


        [InverseProperty("TY_COM_Nation")]
        public virtual ICollection<COM_Addresses> COM_Addresses { get; set; } = new List<COM_Addresses>();
        [InverseProperty("TY_COM_Nation")]
        public virtual ICollection<TY_COM_FederalStates> TY_COM_FederalStates { get; set; } = new List<TY_COM_FederalStates>();
    }
}
