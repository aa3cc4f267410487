/*
 * Wraps an hours deviation type. DisplayName joins short name and name once, at construction,
 * while ToString returns only the short name.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class HoursRealDeviationItem : BindableBase
    {
        /// <inheritdoc/>
        public HoursRealDeviationItem(TY_S_HoursRealDeviations child)
        {
            Child = child;

            Initialize();
        }

        public TY_S_HoursRealDeviations Child { get; set; }

        public string DisplayName { get; private set; }

        private void Initialize()
        {
            // ShortName "A" and Name "Absent" give "A - Absent". Assigning a new Child afterwards
            // leaves this text unchanged.
            DisplayName = string.Format("{0} - {1}", Child.ShortName, Child.Name);
        }

        public override string ToString()
        {
            return Child.ShortName;
        }
    }
}
