/*
 * Wraps one employee entity for display lists. Both name strings are built once in the constructor
 * and are not rebuilt if the entity changes later. GroupingLabel and GroupSortOrder are left for
 * callers to fill.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class EmployeeItem : BindableBase
    {
        /// <inheritdoc/>
        public EmployeeItem(E_Employees child)
        {
            Child = child;
            DisplayName = string.Format("{0}, {1}", Child.LastName, Child.FirstName);

            // The marker is appended only for default jumpers, with two spaces before it; a
            // default jumper shown as "Doe, Max" becomes "Doe, Max  (S)".
            DisplayNameWithJumper = DisplayName + (Child.IsDefaultJumper ? "  (S)" : "");
        }

        public string DisplayNameWithJumper { get; set; }

        public E_Employees Child { get; private set; }

        public string DisplayName { get; private set; }

        public string GroupingLabel { get; set; }

        public int GroupSortOrder { get; set; }
    }
}
