/*
 * Pairs a label with a nullable even/odd flag, where null is a third choice.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class EvenOddItem : BindableBase
    {
        public string DisplayName { get; set; }

        public bool? IsEven { get; set; }
    }
}
