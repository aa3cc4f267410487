/*
 * Factor type lookup: a key that the application assigns, a required name, an active flag that
 * defaults to true, and a required input type. Employee factors refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Faktor Definitionen nach EHU BEIG.
    /// </summary>
    public partial class TY_E_FactorTypes
    {

        [Key]    
        public short TY_E_FactorTypeID { get; set; }

        [Required]
        public string Name { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Required short foreign key, named by ForeignKey on TY_E_FactorInputType. With
        /// ClientSetNull in the context, deleting an input type that is still used fails.
        /// </summary>
        public short TY_E_FactorInputTypeID { get; set; }


        [ForeignKey("TY_E_FactorInputTypeID")]
        [InverseProperty("TY_E_FactorTypes")]
        public virtual TY_E_FactorInputTypes TY_E_FactorInputType { get; set; }


        // Navigation properties

        [InverseProperty("TY_E_FactorType")]
        public virtual ICollection<E_EmployeeFactors> E_EmployeeFactors { get; set; } = new List<E_EmployeeFactors>();
    }
}
