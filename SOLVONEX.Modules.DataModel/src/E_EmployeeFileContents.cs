/*
 * Holds a file's content as a required Base64 string in its own table, keyed by the same id as its
 * E_EmployeeFiles row, so the content is not read along with the file metadata unless this entity
 * is loaded.
 */
#nullable disable
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class E_EmployeeFileContents
    {
        [Key]
        public int E_EmployeeFileId { get; set; }
        [Required]
        public string FileContentBase64 { get; set; }

        [ForeignKey("E_EmployeeFileId")]
        [InverseProperty("E_EmployeeFileContents")]
        public virtual E_EmployeeFiles E_EmployeeFile { get; set; }
    }
}
