/*
 * Maps the metadata of one employee file: a required name, size, file type and active flag, with
 * the content kept in E_EmployeeFileContents. The two entities share the key E_EmployeeFileId,
 * which makes the content a one-to-one dependent, so files can be listed without reading their
 * content.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class E_EmployeeFiles
    {
        [Key]
        public int E_EmployeeFileId { get; set; }
        public int E_EmployeeID { get; set; }
        [Required]
        public string FileName { get; set; }
        /// <summary>
        /// An int, so the largest storable size is 2,147,483,647 in whatever unit callers use.
        /// </summary>
        public int FileSize { get; set; }
        public bool IsActive { get; set; }
        public short TY_E_EmployeeFileTypeID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("E_EmployeeID")]
        [InverseProperty("E_EmployeeFiles")]
        public virtual E_Employees E_Employee { get; set; }
        [InverseProperty("E_EmployeeFile")]
        public virtual E_EmployeeFileContents E_EmployeeFileContents { get; set; }
        [ForeignKey("TY_E_EmployeeFileTypeID")]
        [InverseProperty("E_EmployeeFiles")]
        public virtual TY_E_EmployeeFileTypes TY_E_EmployeeFileType { get; set; }
    }
}
