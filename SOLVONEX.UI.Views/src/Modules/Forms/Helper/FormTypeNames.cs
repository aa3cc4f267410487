/*
 * Holds the view-name constants that identify form views.
 */
namespace SOLVONEX.UI.Views.Modules.Forms.Helper
{
    public class FormTypeNames
    {
        public const string EMPLOYEE_ANNOUNCEMENT = "EmployeeAnnouncementView";
    }
}
