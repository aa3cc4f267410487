/*
 * Pairs a label with a nullable key-object flag, where null is a third choice.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class KeyObjectItem : BindableBase
    {
        public string DisplayName { get; set; }

        public bool? IsKeyObject { get; set; }
    }
}
