/*
 * Maps an object row owned by one company, holding a cost unit, optional working-hours settings
 * and flags. It is the parent of work zones, employees, month schedules, craft type assignments,
 * special holidays, relations and address links. The class index leads with IsActive and then
 * C_CompanyID, which matches queries for the active objects of one company.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index(nameof(IsActive), nameof(C_CompanyID), Name = "IX_C_Objects_QUERIES")]
    public partial class C_Objects
    {
        [Key]
        public int C_ObjectID { get; set; }
        /// <summary>
        /// Non-nullable, so every object needs an owning company; that company's C_Objects
        /// collection is the inverse side.
        /// </summary>
        public int C_CompanyID { get; set; }
        [Required]
        [StringLength(200)]
        public string Name { get; set; }
        public int CostUnit { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Optional here, unlike on companies and addresses, so an object may carry no federal
        /// state of its own.
        /// </summary>
        public short? TY_COM_FederalStateID { get; set; }
        /// <summary>
        /// WorkingHoursPerUnit and TY_COM_WorkUnitID are both nullable and set independently;
        /// nothing in this class requires them to be set together.
        /// </summary>
        public double? WorkingHoursPerUnit { get; set; }
        public short? TY_COM_WorkUnitID { get; set; }
        public bool SummarizeWorkZonesForReport { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }
        /// <summary>
        /// Optional single craft type link, separate from the dated assignments held in
        /// C_Objects_CraftTypes.
        /// </summary>
        public int? S_CraftTypeID { get; set; }
        public bool IsDefaultActualBilling { get; set; }

        [ForeignKey("C_CompanyID")]
        [InverseProperty("C_Objects")]
        public virtual C_Companies C_Company { get; set; }
        [ForeignKey("S_CraftTypeID")]
        [InverseProperty("C_Objects")]
        public virtual S_CraftTypes S_CraftType { get; set; }
        [ForeignKey("TY_COM_FederalStateID")]
        [InverseProperty("C_Objects")]
        public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; }
        [ForeignKey("TY_COM_WorkUnitID")]
        [InverseProperty("C_Objects")]
        public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; }
        [InverseProperty("C_Object")]
        public virtual ICollection<C_Object_Addresses> C_Object_Addresses { get; set; } = new List<C_Object_Addresses>();
        [InverseProperty("C_Object")]
        public virtual ICollection<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; } = new List<C_Objects_CraftTypes>();
        [InverseProperty("C_Object")]
        public virtual ICollection<C_Objects_SpecialHolidays> C_Objects_SpecialHolidays { get; set; } = new List<C_Objects_SpecialHolidays>();
        [InverseProperty("C_Object")]
        public virtual ICollection<C_WorkZones> C_WorkZones { get; set; } = new List<C_WorkZones>();
        [InverseProperty("C_Object")]
        public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();
        [InverseProperty("C_Object")]
        public virtual ICollection<S_MonthSchedules> S_MonthSchedules { get; set; } = new List<S_MonthSchedules>();
        [InverseProperty("C_Object")]
        public virtual ICollection<U_ObjectRelations> U_ObjectRelations { get; set; } = new List<U_ObjectRelations>();
    }
}
