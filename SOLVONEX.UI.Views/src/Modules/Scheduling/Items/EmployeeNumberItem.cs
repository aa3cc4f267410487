/*
 * Wraps an employee entity so that lists can show its employee number.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class EmployeeNumberItem : BindableBase
    {
        /// <inheritdoc/>
        public EmployeeNumberItem(E_Employees child)
        {
            Child = child;
            // The label is built once here, so a later change to Child.EmployeeNumber does not
            // show up in DisplayName.
            DisplayName = string.Format("{0}", Child.EmployeeNumber);
        }

        public E_Employees Child { get; private set; }

        public string DisplayName { get; private set; }
    }
}
