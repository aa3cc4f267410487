/*
 * User entity with name and login fields, password and salt bytes, access type, optional company,
 * token and audit stamps. It also holds collections of every row that refers to a user: messages
 * sent and received, bug reports and comments, relation rows, logins, and supervisor links in both
 * directions. Every collection starts as an empty list, so code can add to it without a null
 * check; whether it holds database rows depends on how the user was loaded. The index on IsActive
 * then TY_U_UserAccessTypeID serves queries that filter by both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index(@"IsActive", @"TY_U_UserAccessTypeID", Name = @"IX_U_Users_QUERIES")]
    public partial class U_Users
    {
        [Key]
        public int U_UserID { get; set; }
        [Required]
        [StringLength(200)]
        public string LastName { get; set; } = null!;
        [StringLength(200)]
        public string? FirstName { get; set; }
        [StringLength(50)]
        public string? LoginName { get; set; }
        public string? EmailAddress { get; set; }
        /// <summary>
        /// Capped at 20 bytes. With IsFixedLength in the context the column is binary(20), so a
        /// 16-byte array is stored padded with four zero bytes.
        /// </summary>
        [MaxLength(20)]
        public byte[]? Password { get; set; }
        [MaxLength(20)]
        public byte[]? PasswordSalt { get; set; }
        /// <summary>
        /// Plain counter with no store default, so a new user starts at whatever the code sets,
        /// which is 0 unless changed.
        /// </summary>
        public int LoginAttempts { get; set; }
        public DateTime? LastLogin { get; set; }
        public short TY_U_UserAccessTypeID { get; set; }
        /// <summary>
        /// Up to ten characters, the same limit as Token on the U_Tokens view.
        /// </summary>
        [StringLength(10)]
        public string? Token { get; set; }
        /// <summary>
        /// The database default is true, so a new user saved with IsActive = false is stored as
        /// active. IsActive is also the first column of the QUERIES index.
        /// </summary>
        public bool IsActive { get; set; }
        public int? C_CompanyID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }
        public string? Metadata { get; set; }

        /// <summary>
        /// Optional, because C_CompanyID is nullable; a user without a company has this navigation
        /// null.
        /// </summary>
        [ForeignKey(@"C_CompanyID")]
        [InverseProperty("U_Users")]
        public virtual C_Companies? C_Company { get; set; }
        [ForeignKey(@"TY_U_UserAccessTypeID")]
        [InverseProperty("U_Users")]
        public virtual TY_U_UserAccessTypes TY_U_UserAccessType { get; set; } = null!;
        /// <summary>
        /// Pairs with the U_UserID_SenderNavigation navigation on MES_Messages, so this collection
        /// holds the messages whose sender is this user.
        /// </summary>
        [InverseProperty("U_UserID_SenderNavigation")]
        public virtual ICollection<MES_Messages> MES_Messages { get; set; } = new List<MES_Messages>();
        [InverseProperty("U_User")]
        public virtual ICollection<MES_Recipients> MES_Recipients { get; set; } = new List<MES_Recipients>();
        [InverseProperty("U_User")]
        public virtual ICollection<SYS_BugComments> SYS_BugComments { get; set; } = new List<SYS_BugComments>();
        [InverseProperty("U_User")]
        public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
        [InverseProperty("U_User")]
        public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();
        [InverseProperty("U_User")]
        public virtual ICollection<U_EmployeeRelations> U_EmployeeRelations { get; set; } = new List<U_EmployeeRelations>();
        [InverseProperty("U_User")]
        public virtual ICollection<U_Logins> U_Logins { get; set; } = new List<U_Logins>();
        [InverseProperty("U_User")]
        public virtual ICollection<U_ObjectRelations> U_ObjectRelations { get; set; } = new List<U_ObjectRelations>();
        [InverseProperty("Child_User")]
        public virtual ICollection<U_SupervisorRelations> U_SupervisorRelationsChild_User { get; set; } = new List<U_SupervisorRelations>();
        [InverseProperty("Parent_User")]
        public virtual ICollection<U_SupervisorRelations> U_SupervisorRelationsParent_User { get; set; } = new List<U_SupervisorRelations>();
    }
}
