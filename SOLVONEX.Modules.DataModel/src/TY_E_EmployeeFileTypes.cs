/*
 * Employee file type lookup with a key that the application assigns, a required FileType text, an
 * active flag, and the files of that type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel
{
    public partial class TY_E_EmployeeFileTypes
    {

        [Key]
        public short TY_E_EmployeeFileTypeID { get; set; }

        [Required]
        public string FileType { get; set; }

        /// <summary>
        /// The database default is true, so an insert with false is stored as true.
        /// </summary>
        public Boolean IsActive { get; set; }

        // Navigation properties

        [InverseProperty("TY_E_EmployeeFileType")]
        public virtual ICollection<E_EmployeeFiles> E_EmployeeFiles { get; set; } = new List<E_EmployeeFiles>();
    }
}
