/*
 * A dialog event that asks for "MassExportView" to be shown, with the given view model as region
 * context and empty navigation parameters.
 */
using SOLVONEX.SharedLibrary.Events;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint
{
    public class ShowMassExportViewEvent : IShowUserDialogEvent
    {
        public ShowMassExportViewEvent(MassExportViewVM context)
        {
            RegionContext = context;
            // Args starts empty but can be set, so callers may attach parameters before the event
            // is handled.
            Args = new NavigationParameters();
        }

        public Prism.Navigation.NavigationParameters Args { get; set; }
        public object RegionContext { get; }
        public string TargetView => "MassExportView";
    }
}
