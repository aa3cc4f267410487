/*
 * Holiday definition with a name, an optional description, an optional yearly date and validity
 * range, an optional federal state, and sync stamps. Objects refer to it through
 * C_Objects_SpecialHolidays. The short key is left to EF Core's convention, so the database
 * generates it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{



    /// <summary>
    /// SpecialHolidays
    /// </summary>
    public partial class TY_COM_SpecialHolidays
    {

        [Key]
        public short TY_COM_SpecialHolidayID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [StringLength(200)]
        public string Description {get; set; }

        /// <summary>
        /// A date column drops the time part, so a DateTime with a time of day is stored as
        /// midnight of that day.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? YearlyDate { get; set; }

        /// <summary>
        /// Nullable, so a holiday can exist without a federal state.
        /// </summary>
        public short? TY_COM_FederalStateID { get; set; }

        /// <summary>
        /// The database default is true. Because false is the CLR default, which EF Core leaves out
        /// on insert, a new row saved with false is stored as true.
        /// </summary>
        public bool DefaultGrantHoliday { get; set; }

        [Column(TypeName = "date")]
        public DateTime? ValidFrom { get; set; }

        [Column(TypeName = "date")]
        public DateTime? ValidUntil { get; set; }

        public bool IsActive { get; set; }

        // Sync Felder
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime H_Created { get; set; }

        // Navigation properties

        [ForeignKey("TY_COM_FederalStateID")]
        [InverseProperty("TY_COM_SpecialHolidays")]
        public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; }


        [InverseProperty("TY_COM_SpecialHoliday")]
        public virtual ICollection<C_Objects_SpecialHolidays> C_Objects_SpecialHolidays { get; set; } = new List<C_Objects_SpecialHolidays>();
    }
}
