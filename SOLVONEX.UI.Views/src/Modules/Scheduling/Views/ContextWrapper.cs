/*
 * Holds any object so that it can serve as a binding context.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class ContextWrapper : BindableBase
    {
        public object WrappedContext { get; set; } = null!;
    }
}
