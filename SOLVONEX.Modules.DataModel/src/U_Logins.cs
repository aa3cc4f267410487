/*
 * Login record per session: user id, login time, optional logout time, session GUID and creation
 * stamp. The context fills H_Created with sysdatetime(), and deleting a user who has logins fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel
{
    public partial class U_Logins
    {

        [Key]
        public int U_LoginID { get; set; }
        public int U_UserID { get; set; }

        public DateTime LoginDate { get; set; }
        public DateTime? LogoutDate { get; set; }

        public Guid SessionId { get; set; }

        public DateTime H_Created { get; set; }

        [ForeignKey("U_UserID")]
        [InverseProperty("U_Logins")]
        public virtual U_Users U_User { get; set; }
    }
}
