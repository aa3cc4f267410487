/*
 * Federal state lookup with a short key that the application assigns, a required name of up to 24
 * characters, a short name, and a required link to its nation. Its four collections pair through
 * InverseProperty with the TY_COM_FederalState navigations on addresses, companies, objects and
 * special holidays.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Bundesländer
    /// </summary>
    public partial class TY_COM_FederalStates
    {

        [Key]
        public short TY_COM_FederalStateID { get; set; }


        [Required]
        [StringLength(24)]
        public string Name { get; set; }

        /// <summary>
        /// StringLength(2), together with IsFixedLength in the context, maps ShortName to a fixed
        /// two-character column. A one-letter value is read back padded with a space.
        /// </summary>
        [Required]
        [StringLength(2)]
        public string ShortName { get; set; }

        public int TY_COM_NationID { get; set; }

        // Navigation properties

        [ForeignKey("TY_COM_NationID")]
        [InverseProperty("TY_COM_FederalStates")]
        public virtual TY_COM_Nations TY_COM_Nation { get; set; }


        /// <summary>
        /// Each InverseProperty string must match the navigation's name on the other entity, here
        /// TY_COM_FederalState. If it does not match, building the model fails.
        /// </summary>
        [InverseProperty("TY_COM_FederalState")]
        public virtual ICollection<COM_Addresses> COM_Addresses { get; set; } = new List<COM_Addresses>();
        [InverseProperty("TY_COM_FederalState")]
        public virtual ICollection<C_Companies> C_Companies { get; set; } = new List<C_Companies>();
        [InverseProperty("TY_COM_FederalState")]
        public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();
        [InverseProperty("TY_COM_FederalState")]
        public virtual ICollection<TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; set; } = new List<TY_COM_SpecialHolidays>();
    }
}
