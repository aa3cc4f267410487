/*
 * Classifies document files as ID card, visa, visa addition or other, with explicit numbers 1 to 3
 * and 99 for the catch-all, so each member's number is independent of declaration order.
 */
using DevExpress.Xpf.PdfViewer.Commands;
using DevExpress.Xpf.PdfViewer.Model;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.XtraPdfViewer.Forms;
using SOLVONEX.SharedLibrary;
using Prism.Logging;
using Microsoft.Extensions.Logging;
using Syncfusion.Pdf.Security;
using SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement;

namespace SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement;

public enum FileType
{
    IdCard = 1,
    Visa = 2,
    VisaAddition = 3,
    Other = 99,
}
