using SOLVONEX.Modules.DataModel;

using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items
{
    /// <summary>
    /// Item with basic description about added duplicates on employement data
    /// </summary>
    public class DuplicateItem : BindableBase
    {
        /// <summary>
        /// The employee must not be null, as DisplayName reads its fields with no null check.
        /// </summary>
        public DuplicateItem(E_Employees employee)
        {
            Employee = employee;
        }

        #region Properties
        /// <summary>
        /// Readable formating for the employee name
        /// </summary>
        public string DisplayName => $"{Employee.LastName}, {Employee.FirstName} ({Employee.EmployeeNumber})";
        public E_Employees Employee { get; set; }
        #endregion Properties
    }
}
