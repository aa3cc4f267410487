/*
 * Keyless, untracked read model of user ids and their tokens of up to ten characters, mapped to a
 * view.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Keyless]
    public partial class U_Tokens
    {
        public int U_UserID { get; set; }
        [StringLength(10)]
        public string Token { get; set; } = null!;
    }
}
