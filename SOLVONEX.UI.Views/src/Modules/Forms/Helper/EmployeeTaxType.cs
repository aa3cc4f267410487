namespace SOLVONEX.UI.Views.Modules.Forms.Helper
{
    /// <summary>
    /// IDs of TY_S_EmployeeTaxTypes that an announcement may choose; 2 and 3 are the types whose
    /// zones follow the site's actual billing, 3 the one the user automatism gives internal employees.
    /// </summary>
    public enum EmployeeTaxType
    {
        Net = 2,
        NetGross = 3,
    }
}
