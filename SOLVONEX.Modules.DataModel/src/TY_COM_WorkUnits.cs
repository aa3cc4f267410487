/*
 * Work unit lookup with a short key that the application assigns and a required name. Objects,
 * work zones and employees refer to it, and each of these collections pairs with a TY_COM_WorkUnit
 * navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Betriebsstätte/ Steuerungsschlüssel/ ZAW-Nummer bei der Arbeitsagentur
    /// </summary>
    public partial class TY_COM_WorkUnits
    {

        [Key]
        public short TY_COM_WorkUnitID { get; set; }

        /// <summary>
        /// The context sets IsFixedLength, so a value "AB" is stored and read back as "AB" followed
        /// by eight spaces.
        /// </summary>
        [Required]
        [StringLength(10)]
        public string Name { get; set; }


        // Navigation properties
        [InverseProperty("TY_COM_WorkUnit")]
        public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();
        [InverseProperty("TY_COM_WorkUnit")]
        public virtual ICollection<C_WorkZones> C_WorkZones { get; set; } = new List<C_WorkZones>();
        [InverseProperty("TY_COM_WorkUnit")]
        public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();
    }
}
