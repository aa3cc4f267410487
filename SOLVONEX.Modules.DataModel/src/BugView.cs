/*
 * Maps a keyless row shape that combines a bug report with its priority, state and reporter name
 * columns; EF Core does not track or save instances of keyless entities, so it serves queries
 * only.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Keyless]
    public partial class BugView
    {
        public int SYS_BugReportID { get; set; }
        public DateTime ReportDate { get; set; }
        [StringLength(2000)]
        public string Report { get; set; }
        public bool? HasAttachment { get; set; }
        /// <summary>
        /// Nullable, unlike the state id, so a report may have no priority.
        /// </summary>
        public short? TY_SYS_BugPriorityID { get; set; }
        [StringLength(50)]
        public string Priority { get; set; }
        public short TY_SYS_BugStateID { get; set; }
        [StringLength(50)]
        public string State { get; set; }
        [StringLength(200)]
        public string LastName { get; set; }
        [StringLength(200)]
        public string FirstName { get; set; }
    }
}
