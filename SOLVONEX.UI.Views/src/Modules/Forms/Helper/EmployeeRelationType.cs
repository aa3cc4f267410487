namespace SOLVONEX.UI.Views.Modules.Forms.Helper
{
    /// <summary>
    /// IDs of TY_U_EmployeeRelationTypes; 1 is the ordinary relation that employee management and
    /// the user automatism write.
    /// </summary>
    public enum EmployeeRelationType
    {
        EmployeeAnnouncement = 2,
    }
}
