/*
 * Link row that ties a wage type to a sum type, with handling flags. Both foreign keys are
 * non-nullable and use ClientSetNull in the context, so a wage or sum type that has link rows
 * cannot be deleted.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [PrimaryKey(nameof(TY_S_WageTypeID), nameof(TY_S_SumTypeID), nameof(RefersToAdditionalSum))]
    public partial class TY_S_WageTypes_SumTypes
    {
        [Key]
        public short TY_S_WageTypeID { get; set; }

        [Key]
        public short TY_S_SumTypeID { get; set; }

        /// <summary>
        /// Part of the key, so one wage/sum pair can have at most two rows: one with false and one
        /// with true.
        /// </summary>
        [Key]
        public bool RefersToAdditionalSum { get; set; }

        /// <summary>
        /// Nullable bool, so Include has three states: true, false and unset.
        /// </summary>
        public bool? Include { get; set; }

        public bool DependsOnTaxType { get; set; }

        public bool AutoHandleDay { get; set; }

        public bool HandleHours { get; set; }

        public bool HandleDayRate { get; set; }

        public bool OnlyHandleForNoDeviation { get; set; }

        public bool GrantNightAdditionIfOverNight { get; set; }

        public bool GrantNightAdditionWithTax { get; set; }

        [ForeignKey("TY_S_SumTypeID")]
        [InverseProperty("TY_S_WageTypes_SumTypes")]
        public virtual TY_S_SumTypes TY_S_SumType { get; set; }

        [ForeignKey("TY_S_WageTypeID")]
        [InverseProperty("TY_S_WageTypes_SumTypes")]
        public virtual TY_S_WageTypes TY_S_WageType { get; set; }


    }
}
